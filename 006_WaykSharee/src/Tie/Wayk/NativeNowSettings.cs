using System;
using System.Runtime.InteropServices;

namespace Tie.Wayk
{
    public static class NativeNowSettings
    {
        [DllImport("DaldevelWayk", EntryPoint = "NowSettings_New", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr New(int type, string filename);

        [DllImport("DaldevelWayk", EntryPoint = "NowSettings_GetTargetHostname", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetTargetHostname(IntPtr settings);

        [DllImport("DaldevelWayk", EntryPoint = "NowSettings_GetTargetPort", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetTargetPort(IntPtr settings);

        [DllImport("DaldevelWayk", EntryPoint = "NowSettings_SetTargetHost", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetTargetHost(IntPtr settings, string host);

        [DllImport("DaldevelWayk", EntryPoint = "NowSettings_SetQualityMode", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetQualityMode(IntPtr settings, int mode);

        [DllImport("DaldevelWayk", EntryPoint = "NowSettings_LoadFile", CallingConvention = CallingConvention.Cdecl)]
        public static extern int LoadFile(IntPtr settings, string filename);

        [DllImport("DaldevelWayk", EntryPoint = "NowSettings_GetTargetPassword", CallingConvention = CallingConvention.Cdecl)]
        public static extern string GetTargetPassword(IntPtr settings);

        [DllImport("DaldevelWayk", EntryPoint = "NowSettings_GetTargetUsername", CallingConvention = CallingConvention.Cdecl)]
        public static extern string GetTargetUsername(IntPtr settings);
    }
}
