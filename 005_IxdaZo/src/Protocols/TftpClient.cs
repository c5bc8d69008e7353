/*
 * Wraps a native TFTP context behind the IIxdaZoClient interface and tracks the transfers it
 * starts. Connect creates the context with a small integer handle. Native code passes that handle
 * back to the single static OnCallbackFromNative, which finds the client in a static registry and
 * hands each event to a per-instance handler: answering configuration queries, moving the
 * connection state, and recording progress and completions. Download and Upload queue paths, start
 * one native transfer and return its tag as the caller's id. That id maps to the native transfer
 * pointer, which keys the live progress record, and completed results wait in a list until the
 * caller drains them. Per-instance data is guarded by locking the client, and the registry by
 * locking the instances list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

namespace IxdaZo
{
    public class TftpClient : IIxdaZoClient
    {
        /// <summary>
        /// Live progress record for one transfer. OnProgress and OnTransferCompleted update it in
        /// place, so an object returned by PeekTransferProgress keeps changing after it is handed
        /// out.
        /// </summary>
        public class TransferProgress : ITransferProgress
        {
            public long Progress { get; set; }
            public long Size { get; set; }
            public bool Completed { get; set; }
        }

        public event EventHandler Completed;
        public event EventHandler Connected;
        public event EventHandler Disconnected;
        public event LogEventHandler Log;
        public event MultiProgressEventHandler Progress;
        public event FileExistsEventHandler FileExist;
        public event NeedSecretStringHandler NeedKeyPassword;
        public event NeedSecretStringHandler NeedPassword;
        public event NeedSecretStringHandler NeedProxyPassword;
        public event SshServerAuthenticationHandler SshServerAuthentication;
        public event SslCertificateVerifyHandler SslCertificateVerify;

        /// <summary>
        /// Slot 0 starts empty and freeHandle points at it, so the first client to connect gets
        /// native handle 0. The delegate is kept in a static field so it stays reachable for as
        /// long as native code may call it.
        /// </summary>
        static TftpClient()
        {
            instances = new ArrayList();
            freeHandle = 0;
            instances.Add(null);

            callback = OnCallbackFromNative;
        }

        /// <summary>
        /// Port defaults to 69, the standard TFTP port. The native side reads Port through
        /// OnNeedValue, so changes only matter before Connect.
        /// </summary>
        public TftpClient()
        {
            Port = 69;
            completedTransfers = new ArrayList();
            bufferHandles = new Dictionary<IntPtr, GCHandle>();
            inProgressTransfers = new Dictionary<IntPtr, TftpClient.TransferProgress>();
            idTransferMap = new Dictionary<IntPtr, IntPtr>();
            state = ConnectionState.Disconnected;
        }

        public int CompletedTransferCount
        {
            get
            {
                lock (this)
                {
                    return completedTransfers.Count;
                }
            }
        }

        /// <summary>
        /// Reading this drains the queue. Each returned result also has its progress record and id
        /// mapping removed, so PeekTransferProgress and Abort no longer recognise those ids
        /// afterwards.
        /// </summary>
        public TftpResult[] CompletedTransfers
        {
            get
            {
                lock (this)
                {
                    int count = completedTransfers.Count;
                    TftpResult[] array = new TftpResult[count];

                    for (int i = 0; i < count; i++)
                    {
                        TftpResult tftpResult = (TftpResult)completedTransfers[i];
                        array[i] = tftpResult;

                        IntPtr transferPtr;
                        if (idTransferMap.TryGetValue(tftpResult.Id, out transferPtr))
                        {
                            bool result = inProgressTransfers.Remove(transferPtr);
                        }

                        bool result2 = idTransferMap.Remove(tftpResult.Id);
                    }

                    // Removes only the count entries copied above; the lock keeps
                    // OnTransferCompleted from appending in between.
                    completedTransfers.RemoveRange(0, count);

                    return array;
                }
            }
        }

        public IntPtr Context
        {
            get
            {
                lock (this)
                {
                    return context;
                }
            }
        }

        public int CurrentTransfers
        {
            get
            {
                lock (this)
                {
                    return inProgressTransfers.Count;
                }
            }
        }

        /// <summary>
        /// Holds the last code delivered by a CALLBACK_RESULT callback.
        /// </summary>
        public CompletionCode DisconnectionReason
        {
            get { return result; }
        }

        public string HomeDir
        {
            get { return A.c77fc2b23e7c2c0d4830319f4ea4069ff.c3e7cfa6049f1b1d3239ae603bc5f055c(1460); }
        }

        public string Host { get; set; }
        public long Timeout { get; set; }
        public long WindowSize { get; set; }
        public bool IsCommandReplyLogEnabled { get; set; }
        public int Port { get; set; }

        public ConnectionState State
        {
            get { return state; }
        }

        public bool UseAgent { get; set; }
        public string User { get; set; }
        public short VerboseLevel { get; set; }

        public int TransferChannelCount
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Copies the registry under its lock and then locks each client separately, so it never
        /// holds both locks at once. Connect takes them in the opposite order (client, then
        /// registry). Returns null when no registered client owns the context.
        /// </summary>
        public static TftpClient InstanceFromContext(IntPtr context)
        {
            object[] snapshot;
            lock (instances)
            {
                snapshot = instances.ToArray();
            }

            {
                int count = snapshot.Length;
                for (int i = 0; i < count; i++)
                {
                    var value = (TftpClient)snapshot[i];
                    if (value == null)
                        continue;

                    lock (value)
                    {
                        if (value.context == context)
                            return value;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The caller's id is the transfer tag. It is translated to the native transfer pointer
        /// here, and an unknown id or a missing context does nothing.
        /// </summary>
        public void Abort(IntPtr transferId)
        {
            lock (this)
            {
                if (idTransferMap.TryGetValue(transferId, out var transferPtr))
                {
                    if (context != IntPtr.Zero)
                        TftpNativeAPI.Abort(context, transferPtr);
                }
            }
        }

        /// <summary>
        /// Passes IntPtr.Zero as the transfer rather than a specific pointer. Setting Disconnecting
        /// first makes Download and Upload refuse new work from this point on.
        /// </summary>
        public void AbortAll()
        {
            lock (this)
            {
                state = ConnectionState.Disconnecting;

                if (context != IntPtr.Zero)
                    TftpNativeAPI.Abort(context, IntPtr.Zero);
            }
        }

        /// <summary>
        /// Success means only that the native connect was started. State stays Connecting until the
        /// CALLBACK_CONNECTED callback sets Connected.
        /// </summary>
        public CompletionCode Connect()
        {
            lock (this)
            {
                if (context != IntPtr.Zero)
                    return CompletionCode.FAIL_ALREADY_CONNECTED;

                // The registry lock is held across CreateContext so that two clients connecting at
                // once cannot be given the same freeHandle.
                lock (instances)
                {
                    context = TftpNativeAPI.CreateContext((ushort)freeHandle, callback);

                    if (context == IntPtr.Zero)
                        return CompletionCode.FAIL_OUT_OF_MEMORY;

                    short connect_result = TftpNativeAPI.Connect(context);

                    // A negative native result is returned directly as a CompletionCode, after the
                    // context is released and cleared so a later Connect can retry.
                    if (connect_result < 0)
                    {
                        TftpNativeAPI.Release(context);
                        context = IntPtr.Zero;
                        return (CompletionCode)connect_result;
                    }

                    state = ConnectionState.Connecting;

                    // Fills the slot and moves freeHandle to the lowest empty slot, appending one
                    // if none exist. For example, starting from [null], the first client takes 0,
                    // IndexOf(null) gives -1, so freeHandle becomes 1 and the list becomes [A,
                    // null].
                    instances[freeHandle] = this;
                    freeHandle = instances.IndexOf(null);

                    if (freeHandle < 0)
                    {
                        freeHandle = instances.Count;
                        instances.Add(null);
                    }
                }
            }

            return CompletionCode.SUCCESS;
        }

        /// <summary>
        /// Only requests the disconnect. The context is released and State becomes Disconnected
        /// later, in OnDisconnected.
        /// </summary>
        public void Disconnect()
        {
            lock (this)
            {
                state = ConnectionState.Disconnecting;

                if (context != IntPtr.Zero)
                    TftpNativeAPI.Disconnect(context);
            }
        }

        /// <summary>
        /// Queues the remote path as a download item and then starts the transfer into the local
        /// directory. Each UTF-8 copy is freed only after the native call that uses it returns.
        /// Returns IntPtr.Zero when there is no context, when disconnecting, or when the native Get
        /// yields no transfer.
        /// </summary>
        public IntPtr Download(string remotePath, string destinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
        {
            lock (this)
            {
                if (context != IntPtr.Zero && state != ConnectionState.Disconnecting)
                {
                    IntPtr nativeRemotePath = IxdaZoHelper.NativeUtf8FromString(remotePath);
                    TftpNativeAPI.AddItem(context, nativeRemotePath, (byte)TftpTransferType.DOWNLOAD);
                    IxdaZoHelper.FreeNativeUtf8(nativeRemotePath);

                    IntPtr nativeLocalPath = IxdaZoHelper.NativeUtf8FromString(destinationDirectoryPath);
                    IntPtr getTransfer = TftpNativeAPI.Get(context, nativeLocalPath, (byte)transferMode);
                    IntPtr transferId = AddProgressTransfer(getTransfer);
                    IxdaZoHelper.FreeNativeUtf8(nativeLocalPath);

                    return transferId;
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Every path is queued before the single Get call, so the whole batch is one transfer and
        /// has one id.
        /// </summary>
        public IntPtr Download(string[] remotePaths, string destinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
        {
            lock (this)
            {
                if (context != IntPtr.Zero && state != ConnectionState.Disconnecting)
                {
                    foreach (string remotePath in remotePaths)
                    {
                        IntPtr nativeRemotePath = IxdaZoHelper.NativeUtf8FromString(remotePath);
                        TftpNativeAPI.AddItem(context, nativeRemotePath, (byte)TftpTransferType.DOWNLOAD);
                        IxdaZoHelper.FreeNativeUtf8(nativeRemotePath);
                    }

                    IntPtr nativeLocalPath = IxdaZoHelper.NativeUtf8FromString(destinationDirectoryPath);
                    IntPtr getTransfer = TftpNativeAPI.Get(context, nativeLocalPath, (byte)transferMode);
                    IntPtr transferId = AddProgressTransfer(getTransfer);
                    IxdaZoHelper.FreeNativeUtf8(nativeLocalPath);

                    return transferId;
                }
            }
            return IntPtr.Zero;
        }


        /// <summary>
        /// Removes just the matching result and returns it. Progress and id entries are dropped
        /// only if the id is still mapped, and null means no completed result with that id is
        /// waiting.
        /// </summary>
        public IIxdaZoResult GetCompletedTransfer(IntPtr transferId)
        {
            lock (this)
            {
                int count = completedTransfers.Count;
                for (int i = 0; i < count; i++)
                {
                    TftpResult tftpResult = (TftpResult)completedTransfers[i];
                    if (tftpResult.Id == transferId)
                    {
                        completedTransfers.RemoveAt(i);
                        if (idTransferMap.TryGetValue(transferId, out var transferPtr))
                        {
                            bool result = inProgressTransfers.Remove(transferPtr);
                            bool result2 = idTransferMap.Remove(transferId);
                        }
                        return tftpResult;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Built on CompletedTransfers, so calling it drains the queue in the same way.
        /// </summary>
        public IIxdaZoResult[] GetCompletedTransfers() => CompletedTransfers?.OfType<IIxdaZoResult>().ToArray() ?? new IIxdaZoResult[0];

        /// <summary>
        /// Returns the live record, not a copy. It remains available after completion, with
        /// Completed set, until the result is collected.
        /// </summary>
        public ITransferProgress PeekTransferProgress(IntPtr transferId)
        {
            lock (this)
            {
                if (idTransferMap.TryGetValue(transferId, out var transferPtr))
                {
                    if (inProgressTransfers.TryGetValue(transferPtr, out var transferProgress))
                    {
                        return transferProgress;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Same flow as Download, but the item is a local file queued as UPLOAD and the transfer is
        /// started with Put toward the remote directory.
        /// </summary>
        public IntPtr Upload(string path, string remoteDestinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
        {
            lock (this)
            {
                if (context != IntPtr.Zero && state != ConnectionState.Disconnecting)
                {
                    IntPtr nativeLocalPath = IxdaZoHelper.NativeUtf8FromString(path);
                    IntPtr addItemResult = TftpNativeAPI.AddItem(context, nativeLocalPath, (byte)TftpTransferType.UPLOAD);
                    IxdaZoHelper.FreeNativeUtf8(nativeLocalPath);

                    IntPtr nativeRemoteDestination = IxdaZoHelper.NativeUtf8FromString(remoteDestinationDirectoryPath);
                    IntPtr putTransfer = TftpNativeAPI.Put(context, nativeRemoteDestination, (byte)transferMode);
                    IntPtr transferId = AddProgressTransfer(putTransfer);
                    IxdaZoHelper.FreeNativeUtf8(nativeRemoteDestination);

                    return transferId;
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// All local paths are queued before one Put, giving a single transfer id for the batch.
        /// </summary>
        public IntPtr Upload(string[] paths, string remoteDestinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
        {
            lock (this)
            {
                if (context != IntPtr.Zero && state != ConnectionState.Disconnecting)
                {
                    foreach (string path in paths)
                    {
                        IntPtr nativeLocalPath = IxdaZoHelper.NativeUtf8FromString(path);
                        IntPtr addItemResult = TftpNativeAPI.AddItem(context, nativeLocalPath, (byte)TftpTransferType.UPLOAD);
                        IxdaZoHelper.FreeNativeUtf8(nativeLocalPath);
                    }

                    IntPtr nativeRemoteDestination = IxdaZoHelper.NativeUtf8FromString(remoteDestinationDirectoryPath);
                    IntPtr putTransfer = TftpNativeAPI.Put(context, nativeRemoteDestination, (byte)transferMode);
                    IntPtr transferId = AddProgressTransfer(putTransfer);
                    IxdaZoHelper.FreeNativeUtf8(nativeRemoteDestination);

                    return transferId;
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Operations other than download and upload throw NotSupportedException on this client.
        /// </summary>
        public IntPtr Delete(string remotePath)
        {
            throw new NotSupportedException();
        }

        public IntPtr Delete(string[] remotePaths)
        {
            throw new NotSupportedException();
        }

        public IntPtr List(string path)
        {
            throw new NotSupportedException();
        }

        public IntPtr Move(string remotePath, string remoteDestinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
        {
            throw new NotSupportedException();
        }

        public IntPtr Move(string[] remotePaths, string remoteDestinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
        {
            throw new NotSupportedException();
        }

        public IntPtr NewDir(string path)
        {
            throw new NotSupportedException();
        }

        public IntPtr Rename(string path, string newName, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
        {
            throw new NotSupportedException();
        }

        public IntPtr Resume(IntPtr transferId, string[] overwritePaths)
        {
            throw new NotSupportedException();
        }

        public IntPtr ResumeOverwriteAll(IntPtr transferId)
        {
            throw new NotSupportedException();
        }

        public IntPtr ResumeSkipAll(IntPtr transferId)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Only CALLBACK_NEED_STRING and CALLBACK_NEED_VALUE return a meaningful value to native
        /// code; every other case returns 0. Exceptions are recorded on the client and not
        /// rethrown, so they do not propagate back into the native caller.
        /// </summary>
        private static long OnCallbackFromNative(ushort handle, ushort method, long p)
        {
            TftpClient value;
            lock (instances)
            {
                value = (TftpClient)instances[handle];
            }

            try
            {
                switch ((MethodId)method)
                {
                    case MethodId.CALLBACK_NEED_STRING:
                        return (long)value.OnNeedString((ushort)p);
                    case MethodId.CALLBACK_RELEASE_STRING:
                        value.OnReleaseString((IntPtr)p);
                        break;
                    case MethodId.CALLBACK_NEED_VALUE:
                        return value.OnNeedValue((ushort)p);
                    case MethodId.CALLBACK_RESULT:
                        // This code is kept for DisconnectionReason.
                        value.result = (CompletionCode)(int)p;
                        break;
                    case MethodId.CALLBACK_DISCONNECTED:
                        value.OnDisconnected();
                        break;
                    case MethodId.CALLBACK_LOG:
                        {
                            // For log and progress events, p points to a native structure that is
                            // copied into a managed struct before use.
                            var args = (CallbackArgsLog)Marshal.PtrToStructure((IntPtr)p, typeof(CallbackArgsLog));
                            value.OnLog(args.Type, args.Text);
                            break;
                        }
                    case MethodId.CALLBACK_FILE_EXISTS:
                        break;
                    case MethodId.CALLBACK_SSH_SERVER_AUTHENTICATION:
                        break;
                    case MethodId.CALLBACK_SSL_CERTIFICATE_VERIFY:
                        break;
                    case MethodId.CALLBACK_CONNECTED:
                        value.OnConnected();
                        break;
                    case MethodId.CALLBACK_TRANSFER_COMPLETED:
                        value.OnTransferCompleted((IntPtr)p);
                        break;
                    case MethodId.CALLBACK_PROGRESS_2:
                        {
                            var progressArgs = (CallbackArgsProgress2)Marshal.PtrToStructure((IntPtr)p, typeof(CallbackArgsProgress2));
                            value.OnProgress(progressArgs.Transfer, progressArgs.Progress, progressArgs.Size, progressArgs.Index);
                            break;
                        }
                }
            }
            catch (Exception e)
            {
                value.RecordCallbackException(e);
            }

            return 0;
        }

        /// <summary>
        /// Runs on a thread-pool thread queued by OnDisconnected, so the context is released
        /// outside the callback it raised.
        /// </summary>
        private static void ReleaseContext(object info)
        {
            TftpNativeAPI.Release((IntPtr)info);
        }

        /// <summary>
        /// Registers the progress record under the native pointer and maps the native tag to that
        /// pointer. The tag is what callers receive as the transfer id. If the tag is already
        /// mapped, the ArgumentException is swallowed and the first mapping is kept. A zero
        /// transfer yields IntPtr.Zero.
        /// </summary>
        private IntPtr AddProgressTransfer(IntPtr transfer)
        {
            if (transfer != IntPtr.Zero)
            {
                inProgressTransfers.Add(transfer, new TftpClient.TransferProgress());

                IntPtr tag = TftpNativeAPI.GetTransferTag(transfer);

                try
                {
                    idTransferMap.Add(tag, transfer);
                }
                catch (ArgumentException)
                {
                }

                return tag;
            }

            return IntPtr.Zero;
        }

        private void OnConnected()
        {
            state = ConnectionState.Connected;

            if (Connected != null)
            {
                Connected(this, null);
            }
        }

        /// <summary>
        /// The context is cleared and State set before the event fires, so handlers see a
        /// disconnected client and may call Connect again. The registry slot is then emptied and
        /// freeHandle reset to the lowest empty slot, so the handle gets reused.
        /// </summary>
        private void OnDisconnected()
        {
            lock (this)
            {
                ThreadPool.QueueUserWorkItem(ReleaseContext, context);
                context = IntPtr.Zero;
                state = ConnectionState.Disconnected;
            }

            if (Disconnected != null)
            {
                Disconnected(this, null);
            }

            lock (instances)
            {
                int pos = instances.IndexOf(this);
                instances[pos] = null;
                freeHandle = instances.IndexOf(null);
            }
        }

        /// <summary>
        /// The native text is converted only when a Log handler is attached.
        /// </summary>
        private void OnLog(ushort logType, IntPtr utf8Text)
        {
            if (Log != null)
            {
                string text = IxdaZoHelper.StringFromNativeUtf8(utf8Text);
                Log(this, (LogType)logType, text);
            }
        }

        /// <summary>
        /// Returns a new UTF-8 copy of Host for ID_STRING_HOST and IntPtr.Zero for any other id.
        /// Native code hands such strings back through CALLBACK_RELEASE_STRING, where
        /// OnReleaseString frees them.
        /// </summary>
        private IntPtr OnNeedString(ushort stringId)
        {
            lock (this)
            {
                switch ((StringId)stringId)
                {
                    case StringId.ID_STRING_HOST:
                        return IxdaZoHelper.NativeUtf8FromString(Host);
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Unknown ids answer 0. The native id expresses the opposite of the property, so the flag
        /// is inverted: with IsCommandReplyLogEnabled true the answer is 0, and with it false the
        /// answer is 1.
        /// </summary>
        private long OnNeedValue(ushort valueId)
        {
            lock (this)
            {
                switch ((ValueId)valueId)
                {
                    case ValueId.ID_VALUE_PORT:
                        return Port;
                    case ValueId.ID_VALUE_VERBOSE_LEVEL:
                        return VerboseLevel;
                    case ValueId.ID_VALUE_NO_COMMAND_REPLY_LOG:
                        return IsCommandReplyLogEnabled ? 0 : 1;
                    case ValueId.ID_VALUE_USE_AGENT:
                        return UseAgent ? 1 : 0;
                    case ValueId.ID_VALUE_TFTP_TIMEOUT:
                        return Timeout;
                }
            }

            return 0;
        }


        /// <summary>
        /// Updates the stored record under the lock but raises Progress outside it. The event
        /// carries the transfer tag, the same id the caller got from Download or Upload, rather
        /// than the native pointer.
        /// </summary>
        private void OnProgress(IntPtr transfer, ulong progress, ulong size, ushort index)
        {
            lock (this)
            {
                if (inProgressTransfers.TryGetValue(transfer, out var transferInfo))
                {
                    transferInfo.Progress = (long)progress;
                    transferInfo.Size = (long)size;
                }
            }

            if (Progress != null)
            {
                Progress(this, TftpNativeAPI.GetTransferTag(transfer), progress, size);
            }
        }

        /// <summary>
        /// Frees with FreeHGlobal any string pointer native code returns through
        /// CALLBACK_RELEASE_STRING.
        /// </summary>
        private void OnReleaseString(IntPtr str)
        {
            Marshal.FreeHGlobal(str);
        }

        /// <summary>
        /// Queues the result and copies the final size and progress from native code into the
        /// progress record. If the result's buffer has a pinned handle in bufferHandles, that
        /// handle is freed and removed.
        /// </summary>
        private void OnTransferCompleted(IntPtr transfer)
        {
            int count = 0;

            lock (this)
            {
                var result = new TftpResult(transfer);
                count = completedTransfers.Count;

                completedTransfers.Add(result);

                if (inProgressTransfers.TryGetValue(transfer, out var transferInfo))
                {
                    transferInfo.Completed = true;
                    transferInfo.Size = TftpNativeAPI.GetTransferSize(transfer);
                    transferInfo.Progress = TftpNativeAPI.GetTransferProgress(transfer);
                }

                IntPtr buffer = result.Buffer;

                if (buffer != IntPtr.Zero)
                {
                    if (bufferHandles.TryGetValue(buffer, out var handle))
                    {
                        handle.Free();
                        bool result2 = bufferHandles.Remove(buffer);
                    }
                }
            }

            // Completed fires only when the queue was empty before this result, that is, on the
            // change from empty to non-empty. If two transfers finish before the caller drains,
            // the first raises the event (count 0) and the second does not (count 1).
            if (Completed != null && count == 0)
            {
                Completed(this, null);
            }
        }


        /// <summary>
        /// Keeps only the first exception; later ones are dropped.
        /// </summary>
        private void RecordCallbackException(Exception e)
        {
            if (callbackException == null)
                callbackException = e;
        }



        private static CallbackFromNative callback;

        /// <summary>
        /// Pinned GC handles keyed by buffer address, freed when the transfer that owns the buffer
        /// completes.
        /// </summary>
        private readonly Dictionary<IntPtr, GCHandle> bufferHandles;

        private readonly ArrayList completedTransfers;

        private Exception callbackException;

        private IntPtr context;

        /// <summary>
        /// Index of the lowest empty registry slot, handed to the next Connect as its native
        /// handle.
        /// </summary>
        private static int freeHandle;

        /// <summary>
        /// Static registry indexed by native handle, holding null for free slots.
        /// OnCallbackFromNative relies on it to turn the handle in each callback back into its
        /// client.
        /// </summary>
        private static ArrayList instances;

        private readonly Dictionary<IntPtr, TftpClient.TransferProgress> inProgressTransfers;

        /// <summary>
        /// Maps the transfer tag, which callers use as the id, to the native transfer pointer that
        /// keys inProgressTransfers.
        /// </summary>
        private readonly Dictionary<IntPtr, IntPtr> idTransferMap;

        private CompletionCode result;

        private ConnectionState state;
    }
}
