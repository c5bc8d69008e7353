/*
 * Progress handler that receives a transfer handle plus 64-bit progress and size values.
 */
using System;

namespace IxdaZo
{
    public delegate void MultiProgressEventHandler(Object sender, IntPtr transferId, UInt64 progress, UInt64 size);
}
