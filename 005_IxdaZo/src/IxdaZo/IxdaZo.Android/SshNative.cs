/*
 * Declares, as instance members, the same five signatures as the static DsshNativeAPI bindings.
 */
using System;
namespace IxdaZo
{
    interface SshNative
    {
        Int16 Connect(IntPtr context);
        IntPtr Terminal(IntPtr context);
        IntPtr Disconnect(IntPtr context);
        void Release(IntPtr context);
        IntPtr CreateContext(UInt16 instance, CallbackFromNative callback, Byte isLogToTerminal);
    }
}
