using System;
using System.Runtime.InteropServices;

namespace Tie.Wayk
{
    public static class NativeNowTie
    {
        [DllImport("DaldevelWayk", EntryPoint = "CreateEventA", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr CreateEvent(IntPtr attributes, bool manualReset, bool initialState, IntPtr name);

        [DllImport("DaldevelWayk", EntryPoint = "WaitForMultipleObjects", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint WaitForMultipleObjects(uint count, IntPtr[] handles, bool waitAll, uint milliseconds);

        [DllImport("DaldevelWayk", EntryPoint = "NowTie_GetText", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetText(int status);
    }
}
