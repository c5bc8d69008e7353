using System;
using System.Runtime.InteropServices;

namespace Tie.Wayk
{
    public static class NativeNowInput
    {
        [DllImport("DaldevelWayk", EntryPoint = "NowInput_Get", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetInput(IntPtr sharee);

        [DllImport("DaldevelWayk", EntryPoint = "NowInput_Free", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Free(IntPtr input);

        [DllImport("DaldevelWayk", EntryPoint = "NowInput_IsEnabled", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool IsEnabled(IntPtr input);

        [DllImport("DaldevelWayk", EntryPoint = "NowInput_RegisterCallback", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool RegisterCallback(IntPtr input, string name, Delegate function, IntPtr param);

        [DllImport("DaldevelWayk", EntryPoint = "NowInput_SetViewOnlyMode", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetViewOnlyMode(IntPtr input);

        [DllImport("DaldevelWayk", EntryPoint = "NowInput_GetVirtualKeyCodeFromKeyCode", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GetVirtualKeyCodeFromKeyCode(uint keycode, uint flags);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int MouseCursorCallback(IntPtr ctx, IntPtr input, IntPtr cursor);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int MousePositionCallback(IntPtr ctx, IntPtr input, byte flags, ushort x, ushort y);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int MouseStateCallback(IntPtr ctx, IntPtr input, byte state);
    }
}
