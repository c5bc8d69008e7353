using System;
using System.Runtime.InteropServices;

namespace Tie.Wayk
{
    public static class NativeNowAccess
    {
        [DllImport("DaldevelWayk", EntryPoint = "NowAccess_Get", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetAccess(IntPtr sharee);

        [DllImport("DaldevelWayk", EntryPoint = "NowAccess_RegisterCallback", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool RegisterCallback(IntPtr access, string name, Delegate function, IntPtr param);

        [DllImport("DaldevelWayk", EntryPoint = "NowAccess_SendRequest", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SendRequest(IntPtr access, ushort id, int flags);

        [DllImport("DaldevelWayk", EntryPoint = "NowAccess_IsEnabled", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool IsEnabled(IntPtr access, ushort id);

        [DllImport("DaldevelWayk", EntryPoint = "NowAccess_CanEnable", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool CanEnable(IntPtr access, ushort id);

        [DllImport("DaldevelWayk", EntryPoint = "NowAccess_GetReasonText", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetReasonText(int id, int reason);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int AccessControlEnableCallback(IntPtr ctx, IntPtr access, ushort id);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int AccessControlFailureCallback(IntPtr ctx, IntPtr access, ushort id, ushort reason);
    }
}
