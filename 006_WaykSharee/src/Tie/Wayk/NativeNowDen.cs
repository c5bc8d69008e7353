using System;
using System.Runtime.InteropServices;

namespace Tie.Wayk
{
    public static class NativeNowDen
    {
        [DllImport("DaldevelWayk", EntryPoint = "NowDen_Get", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr Get();

        [DllImport("DaldevelWayk", EntryPoint = "NowDen_EditEnter", CallingConvention = CallingConvention.Cdecl)]
        public static extern void EditEnter(IntPtr den);

        [DllImport("DaldevelWayk", EntryPoint = "NowDen_EditLeave", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool EditLeave(IntPtr den);

        [DllImport("DaldevelWayk", EntryPoint = "NowDen_SetUrl", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetUrl(IntPtr den, string url);

        [DllImport("DaldevelWayk", EntryPoint = "NowDen_SetEnabled", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetEnabled(IntPtr den, bool enabled);

        [DllImport("DaldevelWayk", EntryPoint = "NowDen_SetOnDemand", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetOnDemand(IntPtr den, bool onDemand);

        [DllImport("DaldevelWayk", EntryPoint = "NowDen_SetSettings", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetSettings(IntPtr den, IntPtr settings);

        [DllImport("DaldevelWayk", EntryPoint = "NowDen_RegisterCallback", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool RegisterCallback(IntPtr den, string name, Delegate function, IntPtr param);

        [DllImport("DaldevelWayk", EntryPoint = "NowDen_Start", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Start(IntPtr den);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int OnDenClientOnStateChangeCallback(IntPtr ctx, int state);
    }
}
