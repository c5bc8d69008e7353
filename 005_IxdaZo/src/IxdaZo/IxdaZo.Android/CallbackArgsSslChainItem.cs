/*
 * Node of a native certificate chain: a pointer to the next node, a DER data pointer and its byte
 * length.
 */
using System;
using System.Runtime.InteropServices;

namespace IxdaZo
{
    [StructLayout(LayoutKind.Sequential)]
    struct CallbackArgsSslChainItem
    {
        public IntPtr nextItem;

        public IntPtr CertificateDer;

        public UInt32 Size;
    }
}
