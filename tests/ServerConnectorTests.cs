/*
 * Exercises ServerConnector end to end: each test registers an IServer implementation, connects to
 * it, checks what comes back through the proxies, then disconnects and unregisters. Most tests
 * unregister in a finally block so that a failed assertion does not leave the server registered
 * for the next test. The nested fakes watch both sides: Server counts the Get calls that reach it
 * and returns whatever Current holds. RecordingBroker, reached through Brokers, captures the
 * serving connection and stub and counts the server proxies made on the connecting side.
 */
using System;
using System.IO;
using System.Net.Sockets;
using Ixvera.IFace.Dmmi;
using Ixvera.IFace.Dmmiprintererror;
using Ixvera.Proglibs.Ipc2;
using Xunit;

// The jobs share the static connector and its port, so they stay in this one class and run one after another.
public class ServerConnectorTests
{
    private class ErrorServer : IErrorServer
    {
    }
    private class Server : IServer
    {
        /// <summary>
        /// Current can be swapped in the middle of a test so that the next Get hands out a
        /// different error-server instance; Calls counts only the Get calls that actually reach
        /// this object.
        /// </summary>
        public IErrorServer Current = new ErrorServer();
        public int Calls;
        public IErrorServer Get()
        {
            Calls++;
            return Current;
        }
    }
    /// <summary>
    /// Both overrides still call the base factories, so the real proxy and stub are built; only
    /// their side effects are recorded, with Serving and Stub holding the latest server stub's
    /// connection and stub.
    /// </summary>
    private class RecordingBroker : Ixvera.IFace.Dmmiprintererror.InterfaceBroker
    {
        public ConnectionHandler Serving;
        public IStub Stub;
        public int Proxies;
        public override IProxy MakeServerProxy(int id, ConnectionHandler ch, Ixvera.IFace.Dmmiprintererror.IInterfaceBrokers brokers)
        {
            Proxies++;
            return base.MakeServerProxy(id, ch, brokers);
        }
        public override IStub MakeServerStub(object key, int id, ConnectionHandler ch, Ixvera.IFace.Dmmiprintererror.IInterfaceBrokers brokers, IServer instance)
        {
            Serving = ch;
            return Stub = base.MakeServerStub(key, id, ch, brokers, instance);
        }
    }
    /// <summary>
    /// One instance is used per side; Dmmi gets a plain default broker, while Dmmiprintererror is
    /// routed to Recorder so the recording overrides fire.
    /// </summary>
    private class Brokers : Ixvera.IFace.Dmmiprintererror.IInterfaceBrokers
    {
        public RecordingBroker Recorder = new RecordingBroker();
        public Ixvera.IFace.Dmmi.InterfaceBroker Dmmi { get; } = new Ixvera.IFace.Dmmi.InterfaceBroker();
        public Ixvera.IFace.Dmmiprintererror.InterfaceBroker Dmmiprintererror => Recorder;
    }

    [Fact]
    public void ServeAndConnect()
    {
        ServerConnector.RegisterServer(new Server());
        try
        {
            // Connecting with no host and with "localhost" must both reach the registered server,
            // and each must give a proxy rather than the Server object itself.
            IServer local = ServerConnector.Connect();
            IServer named = ServerConnector.Connect("localhost");
            Assert.IsAssignableFrom<IProxy>(local);
            Assert.IsAssignableFrom<IProxy>(named);
            ServerConnector.Disconnect(local);
            ServerConnector.Disconnect(named);
        }
        finally
        {
            ServerConnector.UnregisterServer();
        }
    }

    [Fact]
    public void GetReturnsOneProxyPerErrorServer()
    {
        Server server = new Server();
        ServerConnector.RegisterServer(server);
        try
        {
            IServer proxy = ServerConnector.Connect();
            IErrorServer first = proxy.Get();
            Assert.IsAssignableFrom<IProxy>(first);
            // With Current unchanged, a second Get must return the very same proxy object, so one
            // error-server instance maps to one proxy on the connecting side.
            Assert.Same(first, proxy.Get());
            server.Current = new ErrorServer();
            IErrorServer other = proxy.Get();
            // Once Current is replaced, the new instance must get its own stub id, so distinct
            // error servers are not merged into one proxy.
            Assert.NotEqual(((IProxy)first).StubId, ((IProxy)other).StubId);
            // All three Get calls must have reached the server, so none of them was answered by
            // the proxy alone.
            Assert.Equal(3, server.Calls);
            ServerConnector.Disconnect(proxy);
        }
        finally
        {
            ServerConnector.UnregisterServer();
        }
    }

    [Fact]
    public void ReleasedServerProxyDropsItsStubThroughCustomBrokers()
    {
        Server server = new Server();
        Brokers serving = new Brokers();
        Brokers connecting = new Brokers();
        ServerConnector.RegisterServerUsingBrokers(server, serving);
        try
        {
            IServer proxy = ServerConnector.ConnectUsingBrokers(connecting);
            // Exactly one server proxy was made through the custom broker, namely the one that
            // Connect returned.
            Assert.Equal(1, connecting.Recorder.Proxies);
            ConnectionHandler ch = serving.Recorder.Serving;
            int stubId = serving.Recorder.Stub.Id;
            // The stub id is wrapped as the Int32 that a marshalled reference carries, so decoding
            // it on the serving connection must look up that stub and give back the original
            // server object.
            BinaryReader reference = new BinaryReader(new MemoryStream(BitConverter.GetBytes(stubId)));
            Assert.Same(server, ServerMarshaller.Decode(reference, ch, serving));
            ((ServerProxy)proxy).ReleaseReferences();
            Assert.Null(ch.GetStub(stubId));
            ServerConnector.Disconnect(proxy);
        }
        finally
        {
            ServerConnector.UnregisterServer();
        }
    }

    [Fact]
    public void CallAfterDisconnectFails()
    {
        ServerConnector.RegisterServer(new Server());
        try
        {
            IServer proxy = ServerConnector.Connect();
            ServerConnector.Disconnect(proxy);
            // After Disconnect, a call through the old proxy must throw InvalidOperationException
            // mentioning the lost connection, instead of returning a value.
            Exception e = Assert.Throws<InvalidOperationException>(() => proxy.Get());
            Assert.Contains("connection was lost", e.Message);
        }
        finally
        {
            ServerConnector.UnregisterServer();
        }
    }

    [Fact]
    public void UnregisterClosesServedConnectionsAndRefusesNewOnes()
    {
        ServerConnector.RegisterServer(new Server());
        IServer proxy = ServerConnector.Connect();
        // No finally block is used here because unregistering is the step under test. It must
        // close the connection already being served, so the proxy's next call fails, and it must
        // stop listening, so a new Connect throws a SocketException.
        ServerConnector.UnregisterServer();
        Assert.Contains("connection was lost", Assert.Throws<InvalidOperationException>(() => proxy.Get()).Message);
        Assert.ThrowsAny<SocketException>(() => ServerConnector.Connect());
    }
}
