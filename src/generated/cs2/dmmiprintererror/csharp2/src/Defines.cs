/*
 * Declares the module name constant; it matches the name that ServerConnector registers and
 * connects under.
 */
using Ixvera.Proglibs.Ipc2;
using Ixvera.Proglibs.Dus;

internal struct Defines
{
    public const string ModuleName = "DMMIPRINTERERROR";
}
