/*
 * Builds the proxy and stub for this interface and unwraps the stub's local server. Its methods
 * are virtual, so a subclass passed in through IInterfaceBrokers can supply its own objects.
 */
using System;
using Ixvera.Proglibs.Ipc2;
namespace Ixvera.IFace.Dmmiprintererror
{
    public class InterfaceBroker
    {
        public virtual IProxy MakeServerProxy(Int32 id, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            return new ServerProxy(id, ch, brokers);
        }
        public virtual IStub MakeServerStub(object key, Int32 id, ConnectionHandler ch, IInterfaceBrokers brokers, Ixvera.IFace.Dmmiprintererror.IServer instance)
        {
            return new ServerStub(key, id, ch, brokers, instance);
        }
        public virtual Ixvera.IFace.Dmmiprintererror.IServer GetServerInstance(IStub stub)
        {
            // Returns the local server object that the stub was created around.
            return (stub as ServerStub).Instance;
        }
    }
}
