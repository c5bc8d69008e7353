using System;
using System.Runtime.InteropServices;
using Tie.Wayk;

namespace WaykSharee
{
    internal class NowPfp : NowObject
    {
        public NowPfp(IntPtr pfp) : base(pfp)
        {
        }

        public string GetQuestion()
        {
            return Marshal.PtrToStringAnsi(NativeNowPfp.GetQuestion(NowPointer));
        }

        public void RegisterCallback(string name, Delegate function)
        {
            NativeNowPfp.RegisterCallback(NowPointer, name, function, NowPointer);
        }

        public void SetAnswer(string answer)
        {
            NativeNowPfp.SetAnswer(NowPointer, answer);
        }

        public void SetFriendlyName(string name)
        {
            NativeNowPfp.SetFriendlyName(NowPointer, name);
        }

        public void SetFriendlyText(string text)
        {
            NativeNowPfp.SetFriendlyText(NowPointer, text);
        }
    }
}
