/*
 * Native chain-check argument: a pointer to the first chain node and a host string pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace IxdaZo
{
    [StructLayout(LayoutKind.Sequential)]
    struct CallbackArgsSslChainVerify
    {
        public IntPtr firstItem;

        [MarshalAs(UnmanagedType.LPStr)]
        public IntPtr host;
    }
}
