using System;
using System.Runtime.InteropServices;

namespace Tie.FreeVnc
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PixelFormat
    {
        public byte BitsPerPixel;
        public byte Depth;
        public byte BigEndian;
        public byte TrueColour;
        public UInt16 RedMax;
        public UInt16 GreenMax;
        public UInt16 BlueMax;
        public byte RedShift;
        public byte GreenShift;
        public byte BlueShift;
        public byte Padding1;
        public UInt16 Padding2;
    }
}
