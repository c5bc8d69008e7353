/*
 * Holds text in a native encrypted buffer that grows one UTF-16 character at a time. The text can
 * be decrypted into unmanaged memory on request and locked against further appends.
 */
using System;
using System.Runtime.InteropServices;
using System.Linq;

namespace IxdaZo
{
    /// <summary>
    /// Owns a native context that is released only by the finalizer, since no Dispose method is
    /// provided.
    /// </summary>
    public class SecretString
    {
        [DllImport( "IxdaZo", EntryPoint = "CryptedStringAppendUtf16", CallingConvention = CallingConvention.Cdecl )]
        private static extern int Append( IntPtr context, Char c );

        [DllImport( "IxdaZo", EntryPoint = "CryptedStringGetSize", CallingConvention = CallingConvention.Cdecl )]
        private static extern int Size( IntPtr context );

        [DllImport( "IxdaZo", EntryPoint = "CryptedStringGetDecrypted", CallingConvention = CallingConvention.Cdecl )]
        private static extern void Decrypt( IntPtr context, IntPtr destBuffer );

        [DllImport( "IxdaZo", EntryPoint = "CryptedStringNew", CallingConvention = CallingConvention.Cdecl )]
        private static extern IntPtr Create();

        [DllImport( "IxdaZo", EntryPoint = "CryptedStringRelease", CallingConvention = CallingConvention.Cdecl )]
        private static extern void Release( IntPtr context );

        private IntPtr context;
        private bool isReadOnly;

        public SecretString()
        {
            this.context = SecretString.Create();
            if (this.context == IntPtr.Zero)
            {
                throw new OutOfMemoryException();
            }
        }

        /// <summary>
        /// Frees the native context once the object is collected.
        /// </summary>
        ~SecretString()
        {
            SecretString.Release( this.context );
        }

        /// <summary>
        /// Throws InvalidOperationException after MakeReadOnly has been called, and
        /// OutOfMemoryException when the native append returns a negative value.
        /// </summary>
        public void AppendChar( Char c )
        {
            if (this.isReadOnly)
            {
                throw new InvalidOperationException( "SecretString instance is readonly." );
            }

            if (SecretString.Append( this.context, c ) < 0)
            {
                throw new OutOfMemoryException();
            }
        }

        /// <summary>
        /// Allocates Size bytes with AllocHGlobal and has native code decrypt into them. The caller
        /// owns the returned buffer, which holds the plain text, and must free it with
        /// Marshal.FreeHGlobal. GC.KeepAlive stops the finalizer from releasing the context while
        /// Decrypt is still running.
        /// </summary>
        public IntPtr Get()
        {
            var size = SecretString.Size( this.context );
            var cstr = Marshal.AllocHGlobal( size );
            SecretString.Decrypt( this.context, cstr );
            GC.KeepAlive( this );
            return cstr;
        }

        public int Length
        {
            get
            {
                // Size counts bytes of UTF-16 text plus a two-byte terminator: for example, Size
                // 12 gives (12 - 2) / 2 = 5 characters.
                return (SecretString.Size( this.context ) - 2) / 2;
            }
        }

        /// <summary>
        /// There is no call that clears the flag, so a read-only instance stays read-only.
        /// </summary>
        public void MakeReadOnly()
        {
            this.isReadOnly = true;
        }

        public bool IsReadOnly()
        {
            return this.isReadOnly;
        }
    }

}
