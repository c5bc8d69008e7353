/*
 * Sequential native progress argument holding per-file and total 64-bit progress counters.
 */
using System;
using System.Runtime.InteropServices;

namespace IxdaZo
{
    [StructLayout(LayoutKind.Sequential)]
    struct CallbackArgsProgress
    {
        public UInt64 FileProgress;

        public UInt64 TotalProgress;
    }
}
