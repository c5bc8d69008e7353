using System;
using Tie.Wayk;

namespace WaykSharee
{
    internal class NowCodec : NowObject
    {
        public NowCodec(IntPtr sharee) : base(NativeNowCodec.GetCodec(sharee))
        {
        }

        public void Decode(IntPtr dstData, int dstStep, int x, int y, int width, int height, IntPtr srcData, uint srcSize, ushort codecId)
        {
            NativeNowCodec.Decode(NowPointer, dstData, dstStep, x, y, width, height, srcData, srcSize, codecId);
        }

        public void SetSize(int width, int height)
        {
            NativeNowCodec.SetSize(NowPointer, width, height);
        }
    }
}
