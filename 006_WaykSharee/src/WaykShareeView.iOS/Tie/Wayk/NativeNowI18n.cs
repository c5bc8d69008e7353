/*
 * P/Invoke bindings for the native translation component in the DaldevelWayk library. Get returns
 * an i18n handle that Init and SetLanguage take, while NowT maps a string and returns a raw
 * pointer to the result.
 */
using System;
using System.Runtime.InteropServices;

namespace Tie.Wayk
{
    public static class NativeNowI18n
    {
        static NativeNowI18n()
        {

        }

        [DllImport("DaldevelWayk", EntryPoint = "NowI18n_Get", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr Get(bool init);

        [DllImport("DaldevelWayk", EntryPoint = "NowI18n_Init", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Init(IntPtr i18n);

        /// <summary>
        /// Returns a native pointer rather than a string; callers must convert it with a
        /// Marshal.PtrToString method.
        /// </summary>
        [DllImport("DaldevelWayk", EntryPoint = "NowT", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr NowT(string value);

        [DllImport("DaldevelWayk", EntryPoint = "NowI18n_SetLanguage", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetLanguage(IntPtr i18n, string language);
    }
}
