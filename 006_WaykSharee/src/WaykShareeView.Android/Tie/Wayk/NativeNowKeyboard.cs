/*
 * P/Invoke bindings for a native keyboard object in the DaldevelWayk library. GetKeyboard returns
 * a handle that Input and Free take, and Free releases it. RegisterCallback hands native code a
 * Delegate, which is marshaled as a function pointer; the four delegate types declare Cdecl
 * signatures that receive a context pointer and the keyboard handle. A registered delegate must
 * stay referenced by managed code for as long as native code may call it.
 */
using System;
using System.Runtime.InteropServices;

namespace Tie.Wayk
{
    public static class NativeNowKeyboard
    {
        static NativeNowKeyboard()
        {

        }

        [DllImport("DaldevelWayk", EntryPoint = "NowKeyboard_New", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetKeyboard();

        [DllImport("DaldevelWayk", EntryPoint = "NowKeyboard_Input", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Input(IntPtr keyboard, int input);

        /// <summary>
        /// The Delegate argument is marshaled as an unmanaged function pointer, and param is passed
        /// through untouched.
        /// </summary>
        [DllImport("DaldevelWayk", EntryPoint = "NowKeyboard_RegisterCallback", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool RegisterCallback(IntPtr auth, string name,
               Delegate function, IntPtr param);

        [DllImport("DaldevelWayk", EntryPoint = "NowKeyboard_Free", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Free(IntPtr keyboard);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int OnKeyboardGetToggleKeysCallback(IntPtr ctx, IntPtr keyboard);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int OnKeyboardKeyStateCallback(IntPtr ctx, IntPtr keyboard, int key);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int OnKeyboardOuputCallback(IntPtr ctx, IntPtr keyboard, int output);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int OnKeyboardToggleCallback(IntPtr ctx, IntPtr keyboard, int toggle);
    }
}
