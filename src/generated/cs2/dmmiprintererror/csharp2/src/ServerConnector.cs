/*
 * Registers a local server under the module name, or connects to a remote one, all through one
 * shared connector instance. Both paths list this interface plus dmmi and devicecontrol as
 * dependencies, and create stubs or proxies through the supplied brokers. Connecting sends a
 * SERVER__CONNECT request, decodes the returned server reference and checks that the server's
 * version string equals the client's. Disconnect expects a proxy that Connect produced.
 */
using Ixvera.Proglibs.Ipc2;
using Ixvera.Proglibs.Dus;
using System.Collections.Generic;
namespace Ixvera.IFace.Dmmiprintererror
{
    public class ServerConnector : global::Ixvera.Proglibs.Ipc2.Connector
    {
        /// <summary>
        /// Every static method uses this single connector, so registration, unregistration and
        /// connections all share its state.
        /// </summary>
        static ServerConnector sInstance = new ServerConnector();
        private const string CLIENT_VERSION = "18.0.0";
        public static void RegisterServer(Ixvera.IFace.Dmmiprintererror.IServer instance)
        {
            ServerConnector.RegisterServerUsingBrokers(instance, false, new global::Ixvera.IFace.Dmmiprintererror.InterfaceBrokers());
        }
        public static void RegisterServer(Ixvera.IFace.Dmmiprintererror.IServer instance, bool allowRemote)
        {
            ServerConnector.RegisterServerUsingBrokers(instance, allowRemote, new global::Ixvera.IFace.Dmmiprintererror.InterfaceBrokers());
        }
        public static void RegisterServerUsingBrokers(Ixvera.IFace.Dmmiprintererror.IServer instance, IInterfaceBrokers brokers)
        {
            ServerConnector.RegisterServerUsingBrokers(instance, false, brokers);
        }
        public static void RegisterServerUsingBrokers(Ixvera.IFace.Dmmiprintererror.IServer instance, bool allowRemote, IInterfaceBrokers brokers)
        {
            // The checksum is set before RegisterServerImpl, so it is already in place when the
            // server is registered.
            sInstance.SetProtocolChksum("3EE2090ACBE0218C79C3B1D7DC7499A3");
            List<string> interfaceDependencies = new List<string>();
            interfaceDependencies.Add("dmmiprintererror");
            interfaceDependencies.Add("dmmi");
            interfaceDependencies.Add("devicecontrol");
            // The factory closes over instance and brokers, so each stub created later for an
            // incoming connection wraps this same server object.
            sInstance.RegisterServerImpl("DMMIPRINTERERROR", allowRemote, typeof(Ixvera.IFace.Dmmiprintererror.IServer), instance, (key, id, ch) => { return brokers.Dmmiprintererror.MakeServerStub(key, id, ch, brokers, instance); }, interfaceDependencies);
        }

        public static void UnregisterServer()
        {
            ServerConnector.sInstance.UnregisterServerImpl();
        }
        public static Ixvera.IFace.Dmmiprintererror.IServer Connect()
        {
            return ServerConnector.ConnectUsingBrokers(null, new global::Ixvera.IFace.Dmmiprintererror.InterfaceBrokers());
        }
        public static Ixvera.IFace.Dmmiprintererror.IServer Connect(string host)
        {
            return ServerConnector.ConnectUsingBrokers(host, new global::Ixvera.IFace.Dmmiprintererror.InterfaceBrokers());
        }
        public static Ixvera.IFace.Dmmiprintererror.IServer ConnectUsingBrokers(IInterfaceBrokers brokers)
        {
            return ServerConnector.ConnectUsingBrokers(null, brokers);
        }
        public static Ixvera.IFace.Dmmiprintererror.IServer ConnectUsingBrokers(string host, IInterfaceBrokers brokers)
        {
            List<string> interfaceDependencies = new List<string>();
            interfaceDependencies.Add("dmmiprintererror");
            interfaceDependencies.Add("dmmi");
            interfaceDependencies.Add("devicecontrol");
            ConnectionHandler ch = sInstance.ConnectImpl("DMMIPRINTERERROR", host, interfaceDependencies);
            // The request header is 9 bytes: a 4-byte stub id, a 1-byte module id and a 4-byte
            // function id. The stub id and module id are both written as 0 for the connect
            // request.
            ByteStream data = ch.Allocate(4 + 1 + 4);
            IntMarshaller.Encode(data.Writer, 0, ch);
            ByteMarshaller.Encode(data.Writer, 0, ch);
            IntMarshaller.Encode(data.Writer, (int)FunctionID.SERVER__CONNECT, ch);
            ByteStream received = ch.Send(data, true);
            // The reply holds the server reference first and the server's version string second,
            // so they must be decoded in that order.
            Ixvera.IFace.Dmmiprintererror.IServer result = ServerMarshaller.Decode(received.Reader, ch, brokers);
            string serverClientVersion = StringMarshaller.Decode(received.Reader, ch);
            ch.Free(received);
            // On a mismatch the assertion fails with both strings in its message; the reply buffer
            // has already been freed by then.
            Dus.Assert(serverClientVersion == CLIENT_VERSION, "Server version differs from client version (" + serverClientVersion + " != " + CLIENT_VERSION + ")");
            return result;
        }
        public static void Disconnect(Ixvera.IFace.Dmmiprintererror.IServer connectorProxy)
        {
            // Closes the connection that the proxy was created on.
            ServerConnector.sInstance.DisconnectImpl((connectorProxy as ServerProxy).GetConnectionHandler());
        }
    }
}
