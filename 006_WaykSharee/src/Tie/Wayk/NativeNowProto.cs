using System;
using System.Runtime.InteropServices;

namespace Tie.Wayk
{
    public static class NativeNowProto
    {
        [DllImport("DaldevelWayk", EntryPoint = "NowProto_ParseId", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ParseId(string id);
    }
}
