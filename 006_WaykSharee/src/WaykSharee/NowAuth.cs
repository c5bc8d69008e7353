using System;
using Tie.Wayk;

namespace WaykSharee
{
    internal class NowAuth : NowObject
    {
        public NowAuth(IntPtr sharee) : base(NativeNowAuth.GetAuth(sharee))
        {
        }

        public void Free()
        {
            NativeNowAuth.Free(NowPointer);
        }

        public IntPtr GetPfp()
        {
            return NativeNowAuth.GetPfp(NowPointer);
        }

        public void Init()
        {
            NativeNowAuth.Init(NowPointer);
        }

        public bool IsSupported(int type)
        {
            return NativeNowAuth.IsSupported(NowPointer, type);
        }

        public void RegisterCallback(string name, Delegate function)
        {
            NativeNowAuth.RegisterCallback(NowPointer, name, function, NowPointer);
        }

        public void SetPassword(string password)
        {
            NativeNowAuth.SetPassword(NowPointer, password);
        }

        public void SetType(int type)
        {
            NativeNowAuth.SetType(NowPointer, type);
        }

        public void SetUsername(string username)
        {
            NativeNowAuth.SetUsername(NowPointer, username);
        }
    }
}
