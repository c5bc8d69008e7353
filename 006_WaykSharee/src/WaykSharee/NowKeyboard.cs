using System;
using Tie.Wayk;

namespace WaykSharee
{
    internal class NowKeyboard : NowObject
    {
        public NowKeyboard() : base(NativeNowKeyboard.GetKeyboard())
        {
        }

        public int Input(byte flags, ushort code)
        {
            int value = (flags << 16) | code;
            return NativeNowKeyboard.Input(NowPointer, value);
        }

        public void RegisterCallback(string name, Delegate function)
        {
            NativeNowKeyboard.RegisterCallback(NowPointer, name, function, NowPointer);
        }

        public void Free()
        {
            NativeNowKeyboard.Free(NowPointer);
        }
    }
}
