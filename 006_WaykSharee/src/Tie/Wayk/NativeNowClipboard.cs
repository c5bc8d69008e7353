using System;
using System.Runtime.InteropServices;

namespace Tie.Wayk
{
    public static class NativeNowClipboard
    {
        [DllImport("DaldevelWayk", EntryPoint = "NowClipboard_SetCallback", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetCallback(IntPtr channel, string name, Delegate function);

        [DllImport("DaldevelWayk", EntryPoint = "NowClipboard_Start", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Start(IntPtr channel);

        [DllImport("DaldevelWayk", EntryPoint = "NowClipboard_Stop", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Stop(IntPtr channel);
    }
}
