using System;
using Tie.Wayk;

namespace WaykSharee
{
    internal class NowExec : NowObject
    {
        public NowExec(IntPtr iface) : base(iface)
        {
        }

        public IntPtr AppleScript(string content)
        {
            IntPtr session = IntPtr.Zero;
            NativeNowExec.AppleScript(NowPointer, ref session, content, NowPointer);
            return session;
        }

        public IntPtr Batch(string content)
        {
            IntPtr session = IntPtr.Zero;
            NativeNowExec.Batch(NowPointer, ref session, content, NowPointer);
            return session;
        }

        public int Cancel(IntPtr session)
        {
            NativeNowExec.Cancel(NowPointer, ref session);
            return 0;
        }

        public IntPtr Cmd(string command)
        {
            IntPtr session = IntPtr.Zero;
            NativeNowExec.Cmd(NowPointer, ref session, command, NowPointer);
            return session;
        }

        public IntPtr PowerShell(string content)
        {
            IntPtr session = IntPtr.Zero;
            NativeNowExec.PowerShell(NowPointer, ref session, content, NowPointer);
            return session;
        }

        public IntPtr Run(string command)
        {
            IntPtr session = IntPtr.Zero;
            NativeNowExec.Run(NowPointer, ref session, command, NowPointer);
            return session;
        }

        public void SetCallback(string name, Delegate function)
        {
            if (NativeNowExec.SetCallback(NowPointer, name, function) != 1)
            {
                Console.Write(EncodedStrings.Get(89) + name + EncodedStrings.Get(150));
            }
        }

        public IntPtr Shell(string content, string shell)
        {
            IntPtr session = IntPtr.Zero;
            NativeNowExec.Shell(NowPointer, ref session, content, shell, NowPointer);
            return session;
        }

        public IntPtr StartProcess(string filename, string parameters, string directory)
        {
            IntPtr session = IntPtr.Zero;
            NativeNowExec.StartProcess(NowPointer, ref session, filename, parameters, directory, NowPointer);
            return session;
        }

        public void StopChannel()
        {
            NativeNowExec.Stop(NowPointer);
        }
    }
}
