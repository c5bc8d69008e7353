using System;
using System.Runtime.InteropServices;

namespace Tie.Wayk
{
    public static class NativeNowPfp
    {
        [DllImport("DaldevelWayk", EntryPoint = "NowPfp_GetQuestion", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetQuestion(IntPtr pfp);

        [DllImport("DaldevelWayk", EntryPoint = "NowPfp_RegisterCallback", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool RegisterCallback(IntPtr pfp, string name, Delegate function, IntPtr param);

        [DllImport("DaldevelWayk", EntryPoint = "NowPfp_SetAnswer", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetAnswer(IntPtr pfp, string answer);

        [DllImport("DaldevelWayk", EntryPoint = "NowPfp_SetFriendlyName", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetFriendlyName(IntPtr pfp, string name);

        [DllImport("DaldevelWayk", EntryPoint = "NowPfp_SetFriendlyText", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetFriendlyText(IntPtr pfp, string text);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool OnPfpChallengeCallback(IntPtr ctx, IntPtr pfp, IntPtr challenge);
    }
}
