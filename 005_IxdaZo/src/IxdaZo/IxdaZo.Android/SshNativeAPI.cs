/*
 * P/Invoke bindings into the native IxdaZo library for an SSH client, all using the cdecl calling
 * convention. CreateContext returns an IntPtr context, and the other four entry points each take a
 * context pointer as their only argument.
 */
using System;
using System.Runtime.InteropServices;

namespace IxdaZo
{
    internal static class SshNativeAPI
    {
        [DllImport("IxdaZo", EntryPoint = "SshClientConnect", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int16 Connect(IntPtr context);

        [DllImport("IxdaZo", EntryPoint = "SshClientGetTerminal", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr Terminal(IntPtr context);

        [DllImport("IxdaZo", EntryPoint = "SshClientDisconnect", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr Disconnect(IntPtr context);

        [DllImport("IxdaZo", EntryPoint = "SshClientRelease", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Release(IntPtr context);

        [DllImport("IxdaZo", EntryPoint = "SshClientNew", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr CreateContext(UInt16 instance, CallbackFromNative callback, byte isLogToTerminal);
    }
}
