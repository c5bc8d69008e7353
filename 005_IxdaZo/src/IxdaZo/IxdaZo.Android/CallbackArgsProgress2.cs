/*
 * Sequential native progress argument: a transfer pointer, 64-bit progress and size, and a 16-bit
 * index.
 */
using System;
using System.Runtime.InteropServices;

namespace IxdaZo
{
    [StructLayout(LayoutKind.Sequential)]
    struct CallbackArgsProgress2
    {
        public IntPtr Transfer;
        public UInt64 Progress;
        public UInt64 Size;
        public UInt16 Index;
    }
}
