using System;
using Tie.Wayk;

namespace WaykSharee
{
    internal class NowDen : NowObject
    {
        public NowDen() : base(NativeNowDen.Get())
        {
        }

        public void EditEnter()
        {
            NativeNowDen.EditEnter(NowPointer);
        }

        public bool EditLeave()
        {
            return NativeNowDen.EditLeave(NowPointer);
        }

        public int SetUrl(string url)
        {
            return NativeNowDen.SetUrl(NowPointer, url);
        }

        public int SetEnabled(bool enabled)
        {
            return NativeNowDen.SetEnabled(NowPointer, enabled);
        }

        public int SetOnDemand(bool onDemand)
        {
            return NativeNowDen.SetOnDemand(NowPointer, onDemand);
        }

        public void SetSettings(IntPtr settings)
        {
            NativeNowDen.SetSettings(NowPointer, settings);
        }

        public void RegisterCallback(string name, Delegate function)
        {
            NativeNowDen.RegisterCallback(NowPointer, name, function, NowPointer);
        }

        public int Start()
        {
            return NativeNowDen.Start(NowPointer);
        }
    }
}
