/*
 * Creates a DotNetAdder and hands it back through an out parameter marshalled as a COM interface.
 */
using System.Runtime.InteropServices;

namespace VallaRen
{
    internal static class UnmanagedExports
    {
        private static void CreateDotNetAdderInstance([MarshalAs(UnmanagedType.Interface)] out IDotNetAdder instance)
        {
            instance = new DotNetAdder();
        }
    }
}
