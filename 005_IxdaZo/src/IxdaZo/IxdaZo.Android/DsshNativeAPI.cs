/*
 * P/Invoke bindings to cdecl entry points of the native IxdaZo library for an SSH terminal client.
 * CreateContext returns the context pointer that Connect, Terminal, Disconnect and Release all
 * take, so it has to be called first.
 */
using System;
using System.Runtime.InteropServices;

namespace IxdaZo
{
    static class DsshNativeAPI
    {
        [DllImport("IxdaZo", EntryPoint = "DsshClientConnect", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int16 Connect(IntPtr context);

        [DllImport("IxdaZo", EntryPoint = "DsshClientGetTerminal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr Terminal(IntPtr context);

        [DllImport("IxdaZo", EntryPoint = "DsshClientDisconnect", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr Disconnect(IntPtr context);

        [DllImport("IxdaZo", EntryPoint = "DsshClientRelease", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void Release(IntPtr context);

        /// <summary>
        /// Managed code must keep a reference to the callback delegate while native code can call
        /// it; otherwise the garbage collector may collect it.
        /// </summary>
        [DllImport("IxdaZo", EntryPoint = "DsshClientNew", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr CreateContext(UInt16 instance, CallbackFromNative callback, Byte isLogToTerminal);
    }
}
