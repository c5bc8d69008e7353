/*
 * Sequential native argument at transfer start: a file-name pointer, a 64-bit file size and a
 * 64-bit total size.
 */
using System;
using System.Runtime.InteropServices;

namespace IxdaZo
{
    [StructLayout(LayoutKind.Sequential)]
    struct CallbackArgsProgressStart
    {
        [MarshalAs(UnmanagedType.LPStr)]
        public IntPtr TransferedFile;

        public UInt64 FileSize;

        public UInt64 TotalSize;
    }
}
