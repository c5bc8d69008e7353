using System;
using System.Runtime.InteropServices;

namespace Tie.Wayk
{
    public static class NativeNowCodec
    {
        [DllImport("DaldevelWayk", EntryPoint = "NowCodec_Get", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetCodec(IntPtr sharee);

        [DllImport("DaldevelWayk", EntryPoint = "NowCodec_Decode", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Decode(IntPtr codec, IntPtr dstData, int dstStep, int x, int y, int width, int height, IntPtr srcData, uint srcSize, ushort codecId);

        [DllImport("DaldevelWayk", EntryPoint = "NowCodec_SetSize", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetSize(IntPtr codec, int width, int height);
    }
}
