// Stand-in for Ixvera.IFace.Dmmi: the error-server interface, its brokers and its marshaller, as far as Dmmiprintererror uses them.
// No member of IErrorServer is called, so its proxy carries no calls and keeps no count to release.
using System;
using Ixvera.Proglibs.Ipc2;
namespace Ixvera.IFace.Dmmi
{
    public interface IErrorServer
    {
    }
    public interface IInterfaceBrokers
    {
        InterfaceBroker Dmmi { get; }
    }
    public class InterfaceBroker
    {
        public virtual IProxy MakeErrorServerProxy(Int32 id, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            return new ErrorServerProxy(id);
        }
        public virtual IStub MakeErrorServerStub(object key, Int32 id, ConnectionHandler ch, IInterfaceBrokers brokers, IErrorServer instance)
        {
            return new ErrorServerStub(key, id);
        }
    }
    public static class ErrorServerMarshaller
    {
        public static Int32 SizeOf(IErrorServer value)
        {
            return sizeof(Int32);
        }
        // In the serving process: a reference to the stub of the instance.
        public static void Encode(System.IO.BinaryWriter toSend, IErrorServer server, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            IStub stub = ch.GetOrCreateStub(server, typeof(IErrorServer), (key, id, handler) => { return brokers.Dmmi.MakeErrorServerStub(key, id, handler, brokers, server); });
            toSend.Write(stub.Id);
        }
        // In the connecting process: the proxy for that stub.
        public static IErrorServer Decode(System.IO.BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            Int32 stubId = data.ReadInt32();
            return ch.GetOrCreateProxy(stubId, (id, handler) => { return brokers.Dmmi.MakeErrorServerProxy(id, handler, brokers); }) as IErrorServer;
        }
    }
    internal class ErrorServerProxy : IErrorServer, IProxy
    {
        internal ErrorServerProxy(Int32 stubId)
        {
            StubId = stubId;
        }
        public Int32 StubId { get; }
        public void IncreaseReferenceCount()
        {
        }
    }
    internal class ErrorServerStub : IStub
    {
        private int mReferenceCount = 1;
        internal ErrorServerStub(object key, Int32 id)
        {
            Key = key;
            Id = id;
        }
        public Int32 Id { get; }
        public object Key { get; }
        public ByteStream Receive(ByteStream data, ConnectionHandler ch)
        {
            ByteMarshaller.Decode(data.Reader, ch);
            Proglibs.Dus.Dus.Fatal("Unsupported method: " + IntMarshaller.Decode(data.Reader, ch));
            return null;
        }
        public void IncreaseReferenceCount()
        {
            mReferenceCount++;
        }
        public int DecreaseReferenceCount(int amount)
        {
            mReferenceCount -= amount;
            return mReferenceCount;
        }
    }
}
