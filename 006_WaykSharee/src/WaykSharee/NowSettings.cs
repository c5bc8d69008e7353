using System.Runtime.InteropServices;
using Tie.Wayk;

namespace WaykSharee
{
    internal class NowSettings : NowObject
    {
        public NowSettings() : base(NativeNowSettings.New(0, null))
        {
        }

        public string GetTargetHostName()
        {
            return Marshal.PtrToStringAnsi(NativeNowSettings.GetTargetHostname(NowPointer));
        }

        public int GetTargetPort()
        {
            return NativeNowSettings.GetTargetPort(NowPointer);
        }

        public void SetTargetHost(string host)
        {
            NativeNowSettings.SetTargetHost(NowPointer, host);
        }

        public void SetQualityMode(int mode)
        {
            NativeNowSettings.SetQualityMode(NowPointer, mode);
        }

        public int LoadFile(string filename)
        {
            return NativeNowSettings.LoadFile(NowPointer, filename);
        }
    }
}
