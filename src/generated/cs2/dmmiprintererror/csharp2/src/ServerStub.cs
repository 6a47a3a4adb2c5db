/*
 * Server-side dispatcher for one server instance. Receive reads the module id and function id from
 * a request, runs the matching case and returns a reply buffer that is sized before it is written.
 * The stub keeps a reference count that proxies lower with SERVER__REMOVE_REF, routed through the
 * connection handler.
 */
using System;
using Ixvera.Proglibs.Ipc2;
using Ixvera.Proglibs.Dus;
namespace Ixvera.IFace.Dmmiprintererror
{
    internal class ServerStub : global::Ixvera.Proglibs.Ipc2.IStub
    {
        internal ServerStub(object key, Int32 id, global::Ixvera.Proglibs.Ipc2.ConnectionHandler ch, IInterfaceBrokers brokers, Ixvera.IFace.Dmmiprintererror.IServer instance)
        {
            mModuleId = ch.GetModuleId("dmmiprintererror");
            Key = key;
            Id = id;
            mConnection = ch;
            mBrokers = brokers;
            Instance = instance;
        }

        #pragma warning disable 414
        /// <summary>
        /// Starts at 1 for the reference the stub was created for.
        /// </summary>
        private int mReferenceCount = 1;
        private readonly byte mModuleId;
        #pragma warning restore 414
        private readonly global::Ixvera.Proglibs.Ipc2.ConnectionHandler mConnection;
        private readonly IInterfaceBrokers mBrokers;
        /// <summary>
        /// Sent to clients in reply to SERVER__CONNECT; they compare it with their own version
        /// string.
        /// </summary>
        private const string SERVER_VERSION = "18.0.0";
        internal Ixvera.IFace.Dmmiprintererror.IServer Instance { get; }

        public Int32 Id { get; }
        public object Key { get; }
        /// <summary>
        /// Reports every call as loggable, whatever its id.
        /// </summary>
        public bool LogCall(int methodId)
        {
            return true;
        }
        public global::Ixvera.Proglibs.Ipc2.ByteStream Receive(global::Ixvera.Proglibs.Ipc2.ByteStream data, global::Ixvera.Proglibs.Ipc2.ConnectionHandler ch)
        {
            global::Ixvera.Proglibs.Ipc2.ByteStream toSend = null;
            // The module id byte is read only to skip past it, so the reader must already be
            // positioned after the stub id.
            global::Ixvera.Proglibs.Ipc2.ByteMarshaller.Decode(data.Reader, ch);
            int decodedFunctionId = global::Ixvera.Proglibs.Ipc2.IntMarshaller.Decode(data.Reader, ch);
            // The unchecked cast accepts any int, so an unknown id reaches the default case, which
            // is fatal.
            Ixvera.IFace.Dmmiprintererror.FunctionID functionId = unchecked((Ixvera.IFace.Dmmiprintererror.FunctionID)decodedFunctionId);
            switch (functionId)
            {
                case Ixvera.IFace.Dmmiprintererror.FunctionID.SERVER__CONNECT:
                    {
                        Int32 replySize = 0;
                        // The reply size is 4 bytes for the stub id plus the encoded size of the
                        // version string.
                        replySize += Ixvera.IFace.Dmmiprintererror.ServerMarshaller.SizeOf(Instance);
                        replySize += global::Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(SERVER_VERSION);
                        toSend = ch.Allocate(replySize);
                        ch.Free(data);
                        // On the server side, ServerMarshaller gets or creates a stub for Instance
                        // and writes that stub's id.
                        Ixvera.IFace.Dmmiprintererror.ServerMarshaller.Encode(toSend.Writer, Instance, ch, mBrokers);
                        global::Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(toSend.Writer, SERVER_VERSION, ch);
                        break;
                    }
                case Ixvera.IFace.Dmmiprintererror.FunctionID.SERVER__REMOVE_REF:
                    {
                        Int32 refCount = global::Ixvera.Proglibs.Ipc2.IntMarshaller.Decode(data.Reader, ch);
                        // The proxy's accumulated count goes to the connection handler rather than
                        // being subtracted here directly.
                        DecreaseReferenceCountLocked(refCount);
                        // An empty reply still answers the proxy, which waits for a response.
                        toSend = ch.Allocate(0);
                        ch.Free(data);
                        break;
                    }
                case Ixvera.IFace.Dmmiprintererror.FunctionID.SERVER_GET:
                    {
                        // The request is freed before the server is called, because nothing more
                        // is read from it.
                        ch.Free(data);
                        Ixvera.IFace.Dmmi.IErrorServer result = Instance.Get();
                        Int32 replySize = 0;
                        replySize += Ixvera.IFace.Dmmi.ErrorServerMarshaller.SizeOf(result);
                        toSend = ch.Allocate(replySize);
                        Ixvera.IFace.Dmmi.ErrorServerMarshaller.Encode(toSend.Writer, result, ch, mBrokers);
                        break;
                    }
                default:
                    Dus.Fatal("Unsupported method: " + decodedFunctionId);
                    break;
            }
            return toSend;
        }
        public void IncreaseReferenceCount()
        {
            mReferenceCount++;
        }
        public int DecreaseReferenceCount(int amount)
        {
            // For example, a count of 3 lowered by 3 reaches 0, while lowering it by 4 would fail
            // the assertion.
            mReferenceCount -= amount;
            Dus.Assert(mReferenceCount >= 0, "Negative reference count");
            return mReferenceCount;
        }
        private void DecreaseReferenceCountLocked(int amount)
        {
            mConnection.DecreaseStubReferenceCount(this, amount, typeof(Ixvera.IFace.Dmmiprintererror.IServer));
        }
    }
}
