/*
 * Entry points that NativeFreeVnc's static constructor calls before its first native call; both
 * bodies only note that libraries are resolved through DllImport(libName).
 */
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Tie.Helpers
{
    public static class NativeLibraryHelper
    {
        public static void LoadLibrary(string libName)
        {
            // use "DllImport(libName)"
        }

        public static void LoadEmbeddedLibrary(Assembly assembly, string @namespace, string libName)
        {
            // use "DllImport(libName)"
        }
    }
}
