using System;
using Tie.Wayk;

namespace WaykSharee
{
    internal class NowInput : NowObject
    {
        public NowInput(IntPtr sharee) : base(NativeNowInput.GetInput(sharee))
        {
        }

        public void Free()
        {
            NativeNowInput.Free(NowPointer);
        }

        public bool GetViewOnlyMode()
        {
            return NativeNowInput.IsEnabled(NowPointer);
        }

        public void RegisterCallback(string name, Delegate function)
        {
            NativeNowInput.RegisterCallback(NowPointer, name, function, NowPointer);
        }

        public void SetViewOnlyMode()
        {
            NativeNowInput.SetViewOnlyMode(NowPointer);
        }

        public uint GetVirtualKeyCodeFromKeyCode(uint keycode, uint flags)
        {
            return NativeNowInput.GetVirtualKeyCodeFromKeyCode(keycode, flags);
        }
    }
}
