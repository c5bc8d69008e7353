using System;
using System.Runtime.InteropServices;

namespace Tie.Wayk
{
    public static class NativeNowSharee
    {
        [DllImport("DaldevelWayk", EntryPoint = "NowSharee_New", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr New(IntPtr settings);

        [DllImport("DaldevelWayk", EntryPoint = "NowSharee_ConnectUrl", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ConnectUrl(IntPtr sharee, string url, int timeout, IntPtr evt);

        [DllImport("DaldevelWayk", EntryPoint = "NowSharee_GetEventHandles", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GetEventHandles(IntPtr sharee, IntPtr handles);

        [DllImport("DaldevelWayk", EntryPoint = "NowSharee_CheckEventHandles", CallingConvention = CallingConvention.Cdecl)]
        public static extern int CheckEventHandles(IntPtr sharee);

        [DllImport("DaldevelWayk", EntryPoint = "NowSharee_GetState", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetState(IntPtr sharee);

        [DllImport("DaldevelWayk", EntryPoint = "NowSharee_Free", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Free(IntPtr sharee);

        [DllImport("DaldevelWayk", EntryPoint = "NowSharee_GetSurfaceWidth", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetSurfaceWidth(IntPtr sharee);

        [DllImport("DaldevelWayk", EntryPoint = "NowSharee_GetSurfaceHeight", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetSurfaceHeight(IntPtr sharee);

        [DllImport("DaldevelWayk", EntryPoint = "NowSharee_RegisterCallback", CallingConvention = CallingConvention.Cdecl)]
        public static extern int RegisterCallback(IntPtr sharee, string name, Delegate function, IntPtr param);

        [DllImport("DaldevelWayk", EntryPoint = "NowSharee_SendAssociateRequest", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SendAssociateRequest(IntPtr sharee, ushort flags, uint sessionId);

        [DllImport("DaldevelWayk", EntryPoint = "NowSharee_SendKeyboardEvent", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SendKeyboardEvent(IntPtr sharee, byte flags, ushort code);

        [DllImport("DaldevelWayk", EntryPoint = "NowSharee_SendUnicodeEvent", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SendUnicodeEvent(IntPtr sharee, byte flags, byte[] code);

        [DllImport("DaldevelWayk", EntryPoint = "NowSharee_SendMouseEvent", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SendMouseEvent(IntPtr sharee, byte flags, int x, int y);

        [DllImport("DaldevelWayk", EntryPoint = "NowSharee_SendMouseScrollEvent", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SendMouseScrollEvent(IntPtr sharee, byte flags, int x, int y);

        [DllImport("DaldevelWayk", EntryPoint = "NowSharee_SendToggleEvent", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SendToggleEvent(IntPtr sharee, byte flags, ushort keys);

        [DllImport("DaldevelWayk", EntryPoint = "NowSharee_GetStatus", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetStatus(IntPtr sharee);

        [DllImport("DaldevelWayk", EntryPoint = "NowSharee_Start", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool Start(IntPtr sharee);

        [DllImport("DaldevelWayk", EntryPoint = "NowSharee_Close", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Close(IntPtr sharee, int status);

        [DllImport("DaldevelWayk", EntryPoint = "NowSharee_Closing", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Closing(IntPtr sharee);

        [DllImport("DaldevelWayk", EntryPoint = "NowApp_Release", CallingConvention = CallingConvention.Cdecl)]
        public static extern void NowApp_Release();

        [DllImport("DaldevelWayk", EntryPoint = "NowTransport_IsAddress", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool NowTransport_IsAddress(string host, int flags);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int OnAssociateInfoCallback(IntPtr ctx, IntPtr sharee, IntPtr info);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int OnChannelCloseCallback(IntPtr channel, string name, int id, IntPtr iface);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int OnChannelOpenCallback(IntPtr channel, string name, int id, IntPtr iface);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int OnSurfaceListRequestCallback(IntPtr ctx, IntPtr listReq);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int OnTerminatedCallback(IntPtr ctx, IntPtr sharee);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int OnUpdateCallback(IntPtr ctx, IntPtr graphics);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int OnVerifyCertificateCallback(IntPtr iface, IntPtr cert, int result, int flags);
    }
}
