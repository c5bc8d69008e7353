using System;
using Tie.Wayk;

namespace WaykSharee
{
    internal class NowAccess : NowObject
    {
        public NowAccess(IntPtr sharee) : base(NativeNowAccess.GetAccess(sharee))
        {
        }

        public void RegisterCallback(string name, Delegate function)
        {
            NativeNowAccess.RegisterCallback(NowPointer, name, function, NowPointer);
        }

        public void SendRequest(int id)
        {
            NativeNowAccess.SendRequest(NowPointer, (ushort)id, 0);
        }

        public bool IsEnabled(int id)
        {
            return NativeNowAccess.IsEnabled(NowPointer, (ushort)id);
        }

        public bool CanEnable(int id)
        {
            return NativeNowAccess.CanEnable(NowPointer, (ushort)id);
        }

        public IntPtr GetReasonText(int id, int reason)
        {
            return NativeNowAccess.GetReasonText(id, reason);
        }
    }
}
