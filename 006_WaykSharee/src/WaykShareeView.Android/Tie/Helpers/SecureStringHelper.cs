/*
 * Converts between plain strings and SecureString, passing null straight through in both
 * directions.
 */
using System.Runtime.InteropServices;
using System.Security;
using Tie.Misc;

namespace Tie.Helpers
{
    public static class SecureStringHelper
    {
        public static SecureString FromString(string str)
        {
            if (str == null) return null;
            var secureString = new SecureString();
            // Characters are appended one at a time, so an empty string yields an empty
            // SecureString.
            foreach (var c in str)
                secureString.AppendChar(c);
            return secureString;
        }

        public static string ToString(SecureString secureString)
        {
            if (secureString == null) return null;

            // The return sits inside the using block, so PtrToStringUni copies the unmanaged text
            // into a managed string before Dispose zeroes and frees that buffer.
            using (var handle = new SecureStringHandle(secureString))
            {
                return Marshal.PtrToStringUni(handle.Value);
            }
        }
    }
}
