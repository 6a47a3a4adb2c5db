/*
 * Call numbers written into each request header; the proxy and the stub share them.
 */
namespace Ixvera.IFace.Dmmiprintererror
{
    public enum FunctionID
    {
        SERVER__CONNECT = 0,
        SERVER__REMOVE_REF = 1,
        SERVER_GET = 2,
    }
}
