// Stand-in for Ixvera.Proglibs.Ipc2: one TCP connection, its stubs (serving side) and proxies (connecting side).
// Each message is its length followed by its bytes; every request gets one reply.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
namespace Ixvera.Proglibs.Ipc2
{
    public interface IProxy
    {
        Int32 StubId { get; }
        void IncreaseReferenceCount();
    }
    public interface IStub
    {
        Int32 Id { get; }
        object Key { get; }
        ByteStream Receive(ByteStream data, ConnectionHandler ch);
        void IncreaseReferenceCount();
        int DecreaseReferenceCount(int amount);
    }
    public class ConnectionHandler
    {
        private readonly TcpClient mClient;
        private readonly BinaryReader mReader;
        private readonly BinaryWriter mWriter;
        private readonly List<string> mModules;
        private readonly object mLock = new object();
        private readonly Dictionary<Int32, IStub> mStubs = new Dictionary<Int32, IStub>();
        private readonly Dictionary<(object, Type), IStub> mStubsByKey = new Dictionary<(object, Type), IStub>();
        private readonly Dictionary<Int32, WeakReference<IProxy>> mProxies = new Dictionary<Int32, WeakReference<IProxy>>();
        private Int32 mNextStubId = 1;

        internal ConnectionHandler(TcpClient client, bool isServer, List<string> modules)
        {
            client.NoDelay = true;
            mClient = client;
            mReader = new BinaryReader(client.GetStream());
            mWriter = new BinaryWriter(client.GetStream());
            mModules = modules;
            IsServer = isServer;
            IsConnected = true;
        }
        public bool IsServer { get; }
        public bool IsConnected { get; private set; }
        public byte GetModuleId(string name)
        {
            return (byte)mModules.IndexOf(name);
        }
        public ByteStream Allocate(Int32 size)
        {
            return new ByteStream(new MemoryStream(size));
        }
        public void Free(ByteStream data)
        {
            data?.Stream.Dispose();
        }
        // Every call here waits for its reply; null when the connection is lost.
        public ByteStream Send(ByteStream data, bool waitForReply)
        {
            lock (mWriter)
            {
                try
                {
                    Write(data);
                    return Read();
                }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException)
                {
                    Close();
                    return null;
                }
            }
        }
        public IStub GetOrCreateStub(object key, Type type, Func<object, Int32, ConnectionHandler, IStub> factory)
        {
            lock (mLock)
            {
                if (mStubsByKey.TryGetValue((key, type), out IStub stub))
                {
                    stub.IncreaseReferenceCount();
                    return stub;
                }
                stub = factory(key, mNextStubId++, this);
                mStubsByKey[(key, type)] = stub;
                mStubs[stub.Id] = stub;
                return stub;
            }
        }
        public IStub GetStub(Int32 id)
        {
            lock (mLock)
            {
                mStubs.TryGetValue(id, out IStub stub);
                return stub;
            }
        }
        public void DecreaseStubReferenceCount(IStub stub, int amount, Type type)
        {
            lock (mLock)
            {
                if (stub.DecreaseReferenceCount(amount) == 0)
                {
                    mStubs.Remove(stub.Id);
                    mStubsByKey.Remove((stub.Key, type));
                }
            }
        }
        public IProxy GetOrCreateProxy(Int32 stubId, Func<Int32, ConnectionHandler, IProxy> factory)
        {
            lock (mLock)
            {
                if (mProxies.TryGetValue(stubId, out WeakReference<IProxy> weak) && weak.TryGetTarget(out IProxy proxy))
                {
                    proxy.IncreaseReferenceCount();
                    return proxy;
                }
                proxy = factory(stubId, this);
                mProxies[stubId] = new WeakReference<IProxy>(proxy);
                return proxy;
            }
        }
        public void RemoveProxy(Int32 stubId)
        {
            lock (mLock)
            {
                mProxies.Remove(stubId);
            }
        }

        // Serving side: stub 0 answers the connect request; then each message is led by the id of the stub that takes it.
        internal void Serve(IStub connectStub)
        {
            lock (mLock)
            {
                mStubs[0] = connectStub;
            }
            try
            {
                while (true)
                {
                    ByteStream data = Read();
                    IStub stub = GetStub(IntMarshaller.Decode(data.Reader, this));
                    Write(stub.Receive(data, this));
                }
            }
            catch (Exception)
            {
                // A lost connection, or a call that failed, ends the connection.
            }
            Close();
        }
        internal void Close()
        {
            IsConnected = false;
            mClient.Close();
        }
        private void Write(ByteStream data)
        {
            byte[] bytes = data.Stream.ToArray();
            mWriter.Write(bytes.Length);
            mWriter.Write(bytes);
            mWriter.Flush();
        }
        private ByteStream Read()
        {
            return new ByteStream(new MemoryStream(mReader.ReadBytes(mReader.ReadInt32())));
        }
    }
}
