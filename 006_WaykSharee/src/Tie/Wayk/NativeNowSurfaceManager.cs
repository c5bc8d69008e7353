using System;
using System.Runtime.InteropServices;

namespace Tie.Wayk
{
    public static class NativeNowSurfaceManager
    {
        [DllImport("DaldevelWayk", EntryPoint = "NowSurfaceManager_Get", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetSurfaceManager(IntPtr sharee);

        [DllImport("DaldevelWayk", EntryPoint = "NowSurfaceManager_GetSurfaceCount", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetSurfaceCount(IntPtr manager);

        [DllImport("DaldevelWayk", EntryPoint = "NowSurfaceManager_GetSurface", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetSurface(IntPtr manager, ushort index);

        [DllImport("DaldevelWayk", EntryPoint = "NowSurfaceManager_GetSurfaceId", CallingConvention = CallingConvention.Cdecl)]
        public static extern ushort GetSurfaceId(IntPtr manager);

        [DllImport("DaldevelWayk", EntryPoint = "NowSurfaceManager_SetSurface", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetSurface(IntPtr manager, ushort index);
    }
}
