/*
 * Remote interface whose single call returns a Dmmi error server reference.
 */
namespace Ixvera.IFace.Dmmiprintererror
{
    public interface IServer
    {
        Ixvera.IFace.Dmmi.IErrorServer Get();
    }
}
