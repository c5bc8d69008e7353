/*
 * Declares the native Telnet entry points, with the same signatures the SSH wrappers use. A
 * context from CreateContext is passed to Connect, Terminal, Disconnect and Release. Connect
 * returns a 16-bit status, and isLogToTerminal is a byte flag.
 */
namespace IxdaZo
{
	using System;
	using System.Runtime.InteropServices;

	internal class TelnetNativeAPI
	{
		[DllImport("IxdaZo", EntryPoint = "TelnetConnect", CallingConvention = CallingConvention.Cdecl)]
		public static extern System.Int16 Connect(IntPtr context);

		[DllImport("IxdaZo", EntryPoint = "TelnetGetTerminal", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr Terminal(IntPtr context);

		[DllImport("IxdaZo", EntryPoint = "TelnetDisconnect", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr Disconnect(IntPtr context);

		[DllImport("IxdaZo", EntryPoint = "TelnetRelease", CallingConvention = CallingConvention.Cdecl)]
		public static extern void Release(IntPtr context);

		[DllImport("IxdaZo", EntryPoint = "TelnetNew", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr CreateContext(UInt16 instance, CallbackFromNative callback, byte isLogToTerminal);
	}
}
