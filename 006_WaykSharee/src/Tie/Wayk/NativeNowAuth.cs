using System;
using System.Runtime.InteropServices;

namespace Tie.Wayk
{
    public static class NativeNowAuth
    {
        [DllImport("DaldevelWayk", EntryPoint = "NowAuth_Get", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetAuth(IntPtr sharee);

        [DllImport("DaldevelWayk", EntryPoint = "NowAuth_Free", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Free(IntPtr auth);

        [DllImport("DaldevelWayk", EntryPoint = "NowAuth_GetPfp", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetPfp(IntPtr auth);

        [DllImport("DaldevelWayk", EntryPoint = "NowAuth_Init", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Init(IntPtr auth);

        [DllImport("DaldevelWayk", EntryPoint = "NowAuth_IsSupported", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool IsSupported(IntPtr auth, int type);

        [DllImport("DaldevelWayk", EntryPoint = "NowAuth_RegisterCallback", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool RegisterCallback(IntPtr auth, string name, Delegate function, IntPtr param);

        [DllImport("DaldevelWayk", EntryPoint = "NowAuth_SetPassword", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetPassword(IntPtr auth, string password);

        [DllImport("DaldevelWayk", EntryPoint = "NowAuth_SetType", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetType(IntPtr auth, int type);

        [DllImport("DaldevelWayk", EntryPoint = "NowAuth_SetUsername", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetUsername(IntPtr auth, string username);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int OnAuthBeginCallback(IntPtr auth);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int OnAuthFailureCallback(IntPtr ctx, IntPtr success);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int OnAuthSuccessCallback(IntPtr ctx, IntPtr success);
    }
}
