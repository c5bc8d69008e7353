using System;
using Tie.Wayk;

namespace WaykSharee
{
    internal class NowFileTransfer : NowObject
    {
        public NowFileTransfer(IntPtr channel) : base(channel)
        {
        }

        public int Cancel(IntPtr session)
        {
            return NativeNowFileTransfer.Cancel(NowPointer, session);
        }

        public IntPtr GetSessionById(int id)
        {
            return NativeNowFileTransfer.GetSessionById(NowPointer, (ushort)id);
        }

        public void OpenChannel()
        {
        }

        public int Resume(IntPtr session)
        {
            return NativeNowFileTransfer.Resume(NowPointer, session);
        }

        public IntPtr SendFile(ref IntPtr session, string filename)
        {
            return NativeNowFileTransfer.Create(NowPointer, ref session, filename);
        }

        public void SetCallback(string name, Delegate function)
        {
            if (NativeNowFileTransfer.SetCallback(NowPointer, name, function) != 1)
            {
                Console.Write(EncodedStrings.Get(89) + name + EncodedStrings.Get(150));
            }
        }

        public int StartChannel()
        {
            return NativeNowFileTransfer.Start(NowPointer);
        }

        public void StopChannel()
        {
            NativeNowFileTransfer.Stop(NowPointer);
        }

        public int Suspend(IntPtr session)
        {
            return NativeNowFileTransfer.Suspend(NowPointer, session);
        }

        public int Retry(ref IntPtr session, string filename, int sessionId)
        {
            return NativeNowFileTransfer.Retry(NowPointer, ref session, filename, sessionId);
        }
    }
}
