using System;
using Tie.Wayk;

namespace WaykSharee
{
    internal class NowClipboard : NowObject
    {
        public NowClipboard(IntPtr channel) : base(channel)
        {
        }

        public void SetCallback(string name, Delegate function)
        {
            NativeNowClipboard.SetCallback(NowPointer, name, function);
        }

        public void StartChannel()
        {
            NativeNowClipboard.Start(NowPointer);
        }

        public void StopChannel()
        {
            NativeNowClipboard.Stop(NowPointer);
        }
    }
}
