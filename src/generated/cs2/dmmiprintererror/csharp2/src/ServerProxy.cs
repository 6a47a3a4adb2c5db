using System;
using Ixvera.Proglibs.Ipc2;
using Ixvera.Proglibs.Dus;
namespace Ixvera.IFace.Dmmiprintererror
{
    internal class ServerProxy : Ixvera.IFace.Dmmiprintererror.IServer, global::Ixvera.Proglibs.Ipc2.IProxy
    {
        public Int32 StubId { get; }
        internal ServerProxy(Int32 stubId, global::Ixvera.Proglibs.Ipc2.ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
        {
            StubId = stubId;
            mConnectionHandler = connectionHandler;
            mBrokers = brokers;
            // The module id byte is resolved once, by name, and written into every request header.
            mModuleId = mConnectionHandler.GetModuleId("dmmiprintererror");
        }
        ~ServerProxy()
        {
            try
            {
                if (!mDisposed)
                {
                    ReleaseReferences();
                }
            }
            catch (System.Exception)
            {
                // Swallow all exceptions in finalizer, in case the connection is lost when calling into the stub.
            }
        }
        /// <summary>
        /// Sets the disposed flag first, so the finalizer does not send a second release. If the
        /// connection is already gone, the message is skipped, but the proxy is still removed from
        /// the handler.
        /// </summary>
        public void ReleaseReferences()
        {
            mDisposed = true;
            if (mConnectionHandler.IsConnected)
            {
                // No return, no out, no inout
                int size = 4 + 1 + 4 + 4;
                // The size of 13 is the 9-byte header plus the 4-byte reference count being
                // returned.
                ByteStream data = mConnectionHandler.Allocate(size);
                IntMarshaller.Encode(data.Writer, StubId, mConnectionHandler);
                ByteMarshaller.Encode(data.Writer, mModuleId, mConnectionHandler);
                IntMarshaller.Encode(data.Writer, (int)FunctionID.SERVER__REMOVE_REF, mConnectionHandler);
                // Sends the full accumulated count, so the stub drops every reference at once. For
                // example, the count is 3 after two IncreaseReferenceCount calls.
                IntMarshaller.Encode(data.Writer, mReferenceCount, mConnectionHandler);
                ByteStream received = mConnectionHandler.Send(data, true);
                mConnectionHandler.Free(received);
            }
            mConnectionHandler.RemoveProxy(StubId);
        }

        public void IncreaseReferenceCount()
        {
            lock (this)
            {
                ++mReferenceCount;
            }
        }
        private bool mDisposed = false;
        #pragma warning disable 414
        /// <summary>
        /// Starts at 1 for the reference held when the proxy is created.
        /// </summary>
        private int mReferenceCount = 1;
        #pragma warning restore 414
        private global::Ixvera.Proglibs.Ipc2.ConnectionHandler mConnectionHandler;
        private readonly IInterfaceBrokers mBrokers;
        private byte mModuleId;
        public Ixvera.Proglibs.Ipc2.ConnectionHandler GetConnectionHandler() { return mConnectionHandler; }
        public Ixvera.IFace.Dmmi.IErrorServer Get()
        {
            // No in or inout params
            // First, determine required size of transmit buffer
            Int32 sizeRequired = 4 + 1 + 4;
            ByteStream data = mConnectionHandler.Allocate(sizeRequired);
            IntMarshaller.Encode(data.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(data.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(data.Writer, (int)FunctionID.SERVER_GET, mConnectionHandler);
            ByteStream received = mConnectionHandler.Send(data, true);
            // A null reply means the connection dropped; that is fatal here because a result is
            // expected.
            Dus.Assert(received != null, "The connection was lost unexpectedly during method call but 'Server.Get' has a return value or out params!");
            // No out params
            Ixvera.IFace.Dmmi.IErrorServer result = Ixvera.IFace.Dmmi.ErrorServerMarshaller.Decode(received.Reader, mConnectionHandler, mBrokers);
            mConnectionHandler.Free(received);
            // Keeps the proxy reachable until the call completes, so the finalizer cannot release
            // the stub reference in the middle of a call.
            GC.KeepAlive(this);
            return result;
        }
    }
}
