using System;
using System.Runtime.InteropServices;

namespace Tie.Wayk
{
    public static class NativeNowExec
    {
        [DllImport("DaldevelWayk", EntryPoint = "NowExec_AppleScript", CallingConvention = CallingConvention.Cdecl)]
        public static extern int AppleScript(IntPtr exec, ref IntPtr session, string content, IntPtr param);

        [DllImport("DaldevelWayk", EntryPoint = "NowExec_Batch", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Batch(IntPtr exec, ref IntPtr session, string content, IntPtr param);

        [DllImport("DaldevelWayk", EntryPoint = "NowExec_Cmd", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Cmd(IntPtr exec, ref IntPtr session, string command, IntPtr param);

        [DllImport("DaldevelWayk", EntryPoint = "NowExec_PowerShell", CallingConvention = CallingConvention.Cdecl)]
        public static extern int PowerShell(IntPtr exec, ref IntPtr session, string content, IntPtr param);

        [DllImport("DaldevelWayk", EntryPoint = "NowExec_Run", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Run(IntPtr exec, ref IntPtr session, string command, IntPtr param);

        [DllImport("DaldevelWayk", EntryPoint = "NowExec_Shell", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Shell(IntPtr exec, ref IntPtr session, string content, string shell, IntPtr param);

        [DllImport("DaldevelWayk", EntryPoint = "NowExec_StartProcess", CallingConvention = CallingConvention.Cdecl)]
        public static extern int StartProcess(IntPtr exec, ref IntPtr session, string filename, string parameters, string directory, IntPtr param);

        [DllImport("DaldevelWayk", EntryPoint = "NowExec_Cancel", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Cancel(IntPtr exec, ref IntPtr session);

        [DllImport("DaldevelWayk", EntryPoint = "NowExec_SetCallback", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetCallback(IntPtr exec, string name, Delegate function);

        [DllImport("DaldevelWayk", EntryPoint = "NowExec_Stop", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Stop(IntPtr exec);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int OnExecAbortCallback(IntPtr execChannel, IntPtr session, int status, IntPtr param);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int OnExecResultCallback(IntPtr execChannel, IntPtr session, int status, IntPtr param);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int OnOutputCallback(IntPtr execChannel, IntPtr session, IntPtr output, uint length, bool eof, IntPtr param);
    }
}
