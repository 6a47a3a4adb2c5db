// Stand-in for Ixvera.Proglibs.Dus: the checks that the generated code calls. A failed check throws with its message.
using System;
namespace Ixvera.Proglibs.Dus
{
    public static class Dus
    {
        public static void Assert(bool condition, string message)
        {
            if (!condition)
            {
                Fatal(message);
            }
        }
        public static void Fatal(string message)
        {
            throw new InvalidOperationException(message);
        }
    }
}
