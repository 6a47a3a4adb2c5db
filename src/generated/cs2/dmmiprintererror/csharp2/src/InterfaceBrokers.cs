/*
 * Default broker set. The constructor creates the Dmmi broker and this interface's broker once,
 * and both are exposed as read-only properties.
 */
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Dmmiprintererror
{
    public class InterfaceBrokers : IInterfaceBrokers, global::Ixvera.IFace.Devicecontrol.IInterfaceBrokers, global::Ixvera.IFace.Dmmi.IInterfaceBrokers
    {
        public InterfaceBrokers()
        {
            Dmmi = new global::Ixvera.IFace.Dmmi.InterfaceBroker();
            Dmmiprintererror = new InterfaceBroker();
        }
        public global::Ixvera.IFace.Dmmi.InterfaceBroker Dmmi { get; }
        public InterfaceBroker Dmmiprintererror { get; }
    }
}
