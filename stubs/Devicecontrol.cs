// Stand-in for Ixvera.IFace.Devicecontrol: the brokers interface that Ixvera.IFace.Dmmiprintererror.IInterfaceBrokers extends.
namespace Ixvera.IFace.Devicecontrol
{
    public interface IInterfaceBrokers
    {
    }
}
