/*
 * Sequential native argument for SSH server authentication: a fingerprint pointer plus a 16-bit
 * code.
 */
using System;
using System.Runtime.InteropServices;

namespace IxdaZo
{
    [StructLayout(LayoutKind.Sequential)]
    struct CallbackArgsSshServerAuthentication
    {
        public IntPtr FingerPrint;

        public UInt16 Code;
    }
}
