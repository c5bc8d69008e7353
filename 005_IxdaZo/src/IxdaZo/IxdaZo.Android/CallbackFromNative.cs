/*
 * Cdecl callback that native code invokes with an instance, a method code and a 64-bit argument;
 * it returns a 64-bit value.
 */
using System;
using System.Runtime.InteropServices;

namespace IxdaZo
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate Int64 CallbackFromNative(UInt16 instance, UInt16 method, Int64 args);
}
