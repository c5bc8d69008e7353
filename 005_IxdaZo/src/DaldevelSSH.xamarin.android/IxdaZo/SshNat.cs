/*
 * Two interchangeable wrappers over the native SSH entry points with identical signatures.
 * LegacySshNative forwards each call to SshNativeAPI, and DsshNativeAPI receives the calls of
 * DsshNative. Each method passes its arguments through unchanged and returns the native result, so
 * the chosen class alone decides which native backend runs.
 */
namespace IxdaZo
{
	using System;

	internal class LegacySshNative : SshNative
	{
		public LegacySshNative() : base()
		{
		}

		public short Connect(IntPtr context)
		{
			return SshNativeAPI.Connect(context);
		}

		public IntPtr Terminal(IntPtr context)
		{
			return SshNativeAPI.Terminal(context);
		}

		public IntPtr Disconnect(IntPtr context)
		{
			return SshNativeAPI.Disconnect(context);
		}

		public void Release(IntPtr context)
		{
			SshNativeAPI.Release(context);
		}

		public IntPtr CreateContext(UInt16 instance, CallbackFromNative callback, byte isLogToTerminal)
		{
			return SshNativeAPI.CreateContext(instance, callback, isLogToTerminal);
		}
	}

	internal class DsshNative : SshNative
	{
		public DsshNative() : base()
		{
		}

		public short Connect(IntPtr context)
		{
			return DsshNativeAPI.Connect(context);
		}

		public IntPtr Terminal(IntPtr context)
		{
			return DsshNativeAPI.Terminal(context);
		}

		public IntPtr Disconnect(IntPtr context)
		{
			return DsshNativeAPI.Disconnect(context);
		}

		public void Release(IntPtr context)
		{
			DsshNativeAPI.Release(context);
		}

		public IntPtr CreateContext(UInt16 instance, CallbackFromNative callback, byte isLogToTerminal)
		{
			return DsshNativeAPI.CreateContext(instance, callback, isLogToTerminal);
		}
	}
}
