/*
 * Owns an unmanaged, zero-on-free Unicode copy of a SecureString for native calls. Value allocates
 * that copy lazily on first read and caches it in a nullable field, and Dispose zeroes and frees
 * it. CreateCopy allocates a separate buffer that Dispose does not track, so its caller must free
 * it.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Tie.Misc
{
    public sealed class SecureStringHandle : IDisposable
    {
        public SecureStringHandle(SecureString secureString)
        {
            SecureString = secureString;
        }

        /// <summary>
        /// Null means not yet allocated; IntPtr.Zero means either no SecureString or already
        /// disposed.
        /// </summary>
        Nullable<IntPtr> value;

        public IntPtr Value
        {
            get
            {
                // After Dispose sets the field to IntPtr.Zero, Value keeps returning Zero instead
                // of allocating again.
                return this.value ?? InitializeHandle();
            }
        }

        public SecureString SecureString { get; private set; }

        public IntPtr CreateCopy()
        {
            // Copy() requires a non-null SecureString, so this throws after Dispose or when
            // constructed with null.
            return Marshal.SecureStringToGlobalAllocUnicode(SecureString.Copy());
        }

        IntPtr InitializeHandle()
        {
            this.value = SecureString != null
                ? Marshal.SecureStringToGlobalAllocUnicode(SecureString)
                : IntPtr.Zero;
            return this.value.Value;
        }

        public void Dispose()
        {
            if (this.value != null)
            {
                var ptr = this.value.Value;

                if (ptr != IntPtr.Zero)
                {
                    Marshal.ZeroFreeGlobalAllocUnicode(ptr);
                    // Setting Zero rather than null prevents a second Dispose from freeing the
                    // same pointer twice.
                    this.value = IntPtr.Zero;
                }
            }

            SecureString = null;
        }
    }
}
