/*
 * Sequential native certificate-check argument: a DER data pointer, a 32-bit byte length and a
 * 16-bit reason code.
 */
using System;
using System.Runtime.InteropServices;

namespace IxdaZo
{
    [StructLayout(LayoutKind.Sequential)]
    struct CallbackArgsSslCertificateVerify
    {
        public IntPtr CertificateDer;

        public UInt32 Size;

        public UInt16 Reason;
    }
}
