using System;
using Ixvera.Proglibs.Ipc2;
namespace Ixvera.IFace.Dmmiprintererror
{
    public static class ServerMarshaller
    {
        /// <summary>
        /// A reference always travels as its 4-byte stub id and never by value.
        /// </summary>
        public static Int32 SizeOf(Ixvera.IFace.Dmmiprintererror.IServer value)
        {
            // Int32 is a native type
            return sizeof(Int32);
        }
        public static void Encode(System.IO.BinaryWriter toSend, Ixvera.IFace.Dmmiprintererror.IServer server, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            // On the client side the instance must be an IProxy, so only proxies from this
            // connection can be sent back.
            if (ch.IsServer == false)
            {
                // The local instance is a proxy, so it's already connected to the right stub.
                // We therefore find the stub ID on the proxy.
                IProxy proxy = server as IProxy;
                toSend.Write(proxy.StubId);
            }
            else
            {
                // Since we're encoding a reference to server, send a reference to the corresponding stub.
                IStub stub = ch.GetOrCreateStub(server, typeof(Ixvera.IFace.Dmmiprintererror.IServer), (key, id, handler) => { return brokers.Dmmiprintererror.MakeServerStub(key, id, handler, brokers, server); });
                // Encode the ID of the stub
                toSend.Write(stub.Id);
            }
        }

        /// <summary>
        /// Reads the 4-byte stub id that Encode wrote.
        /// </summary>
        public static Ixvera.IFace.Dmmiprintererror.IServer Decode(System.IO.BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            // Decode the data into a return of type Ixvera.IFace.Dmmiprintererror.IServer
            Ixvera.IFace.Dmmiprintererror.IServer ret = null;
            Int32 stubId = data.ReadInt32();
            if (ch.IsServer == false)
            {
                // We're not in the process hosting the stub, so either get or setup a proxy
                ret = ch.GetOrCreateProxy(stubId, (id, handler) => { return brokers.Dmmiprintererror.MakeServerProxy(id, handler, brokers); }) as Ixvera.IFace.Dmmiprintererror.IServer;
            }
            else
            {
                // We're in the process hosting the stub, the instance is therefore the server instance
                IStub server = ch.GetStub(stubId);
                // On the hosting side the stub id must already be registered with the connection.
                ret = brokers.Dmmiprintererror.GetServerInstance(server);
            }
            return ret;
        }
    }
}
