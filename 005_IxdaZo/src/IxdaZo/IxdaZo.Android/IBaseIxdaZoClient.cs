/*
 * Common client contract in which operations are tracked by IntPtr transfer handles. By handle, a
 * caller can abort, resume, peek at progress or fetch completed results. It also covers connect,
 * disconnect and session state.
 */
using System;
namespace IxdaZo
{
    public interface IBaseIxdaZoClient
    {
        void Abort(IntPtr transfer);
        void AbortAll();
        IIxdaZoResult[] GetCompletedTransfers();
        IIxdaZoResult GetCompletedTransfer(IntPtr transferId);

        // Properties
        CompletionCode DisconnectionReason { get; }
        String HomeDir { get; }
        ConnectionState State { get; }
        Int32 CurrentTransfers { get; }
        String User { get; }

        /// <summary>
        /// Reports the connection outcome as a CompletionCode, where SUCCESS is 0.
        /// </summary>
        CompletionCode Connect();
        void Disconnect();

        IntPtr ResumeSkipAll(IntPtr transferId);
        IntPtr ResumeOverwriteAll(IntPtr transferId);
        IntPtr Resume(IntPtr transferId, string[] overwritePaths);

        ITransferProgress PeekTransferProgress(IntPtr transferId);
    }
}
