/*
 * Lets callers supply a broker for this interface alongside the Dmmi and Devicecontrol brokers it
 * extends.
 */
using Ixvera.Proglibs.Ipc2;
namespace Ixvera.IFace.Dmmiprintererror
{
    public interface IInterfaceBrokers : global::Ixvera.IFace.Dmmi.IInterfaceBrokers, global::Ixvera.IFace.Devicecontrol.IInterfaceBrokers
    {
        InterfaceBroker Dmmiprintererror { get; }
    }
}
