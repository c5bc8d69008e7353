using System;
using System.Runtime.InteropServices;

namespace Tie.Wayk
{
    public static class NativeNowFileTransfer
    {
        [DllImport("DaldevelWayk", EntryPoint = "NowFileTransfer_Create", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr Create(IntPtr channel, ref IntPtr session, string filename);

        [DllImport("DaldevelWayk", EntryPoint = "NowFileTransfer_Cancel", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Cancel(IntPtr channel, IntPtr session);

        [DllImport("DaldevelWayk", EntryPoint = "NowFileTransfer_Resume", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Resume(IntPtr channel, IntPtr session);

        [DllImport("DaldevelWayk", EntryPoint = "NowFileTransfer_Suspend", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Suspend(IntPtr channel, IntPtr session);

        [DllImport("DaldevelWayk", EntryPoint = "NowFileTransfer_Retry", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Retry(IntPtr channel, ref IntPtr session, string filename, int sessionId);

        [DllImport("DaldevelWayk", EntryPoint = "NowFileTransfer_Start", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Start(IntPtr channel);

        [DllImport("DaldevelWayk", EntryPoint = "NowFileTransfer_Stop", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Stop(IntPtr channel);

        [DllImport("DaldevelWayk", EntryPoint = "NowFileTransfer_SetCallback", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetCallback(IntPtr channel, string name, Delegate function);

        [DllImport("DaldevelWayk", EntryPoint = "NowFileTransfer_GetSessionById", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetSessionById(IntPtr channel, ushort id);

        [DllImport("DaldevelWayk", EntryPoint = "NowFileTransfer_GetTransferSize", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetTransferSize(IntPtr session);

        [DllImport("DaldevelWayk", EntryPoint = "NowFileTransfer_GetId", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetId(IntPtr session);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int FileTransferAbortCallback(IntPtr channel, IntPtr session, IntPtr abort);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int FileTransferCancelReqCallback(IntPtr channel, IntPtr session, IntPtr req);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int FileTransferCancelRspCallback(IntPtr channel, IntPtr session, IntPtr rsp);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int FileTransferFinishCallback(IntPtr channel, IntPtr session);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int FileTransferResumeReqCallback(IntPtr channel, IntPtr session, IntPtr req);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int FileTransferResumeRspCallback(IntPtr channel, IntPtr session, IntPtr rsp);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int FileTransferSuspendReqCallback(IntPtr channel, IntPtr session, IntPtr req);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int FileTransferSuspendRspCallback(IntPtr channel, IntPtr session, IntPtr rsp);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int FileTransferRetryRspCallback(IntPtr channel, IntPtr session, IntPtr rsp);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int FileTransferUpdateCallback(IntPtr channel, IntPtr session);
    }
}
