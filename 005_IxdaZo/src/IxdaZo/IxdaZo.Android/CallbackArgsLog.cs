/*
 * Sequential-layout mirror of a native log callback argument: a text pointer plus a 16-bit type
 * code.
 */
using System;
using System.Runtime.InteropServices;

namespace IxdaZo
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    struct CallbackArgsLog
    {
        [MarshalAs(UnmanagedType.LPStr)]
        public IntPtr Text;

        public UInt16 Type;
    }
}
