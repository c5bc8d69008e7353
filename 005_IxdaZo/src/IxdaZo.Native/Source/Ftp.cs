/*
 * FtpClient drives a native transfer engine through an opaque context. Connect creates that
 * context and registers the client in a static slot list, and the slot index is the handle that
 * every native callback names. Each operation queues paths with AddItem and then starts a native
 * transfer. The transfer's tag is the public id, mapped to the native transfer pointer, and that
 * pointer keys a progress record. Callbacks come in through one static entry point: they answer
 * string and number requests from the properties, raise the events, update progress, and queue a
 * FtpResult on completion. Shared state is guarded by lock(this), and the slot list by
 * lock(instances).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace IxdaZo
{
    public class FtpClient : IIxdaZoClient
    {
        /// <summary>
        /// Pins caller arrays for in-memory uploads and downloads, keyed by the pinned address.
        /// OnTransferCompleted frees a pin when the finished result's Buffer equals that address.
        /// </summary>
        private readonly Dictionary<IntPtr, GCHandle> bufferHandles;
        /// <summary>
        /// Holds FtpResult objects added by OnTransferCompleted until they are collected through
        /// CompletedTransfers or GetCompletedTransfer.
        /// </summary>
        private readonly ArrayList completedTransfers;
        /// <summary>
        /// Progress record per native transfer pointer. AddProgressTransfer creates it, OnProgress
        /// and OnTransferCompleted update it, and collecting the result removes it.
        /// </summary>
        private readonly Dictionary<IntPtr, TransferProgress> inProgressTransfers;
        /// <summary>
        /// Maps the public transfer id (the native transfer tag) to the native transfer pointer.
        /// Entries for resumable results survive collection so that Resume, ResumeOverwriteAll and
        /// ResumeSkipAll can still find the pointer.
        /// </summary>
        private readonly Dictionary<IntPtr, IntPtr> idTransferMap;

        /// <summary>
        /// Secrets returned by the NeedPassword, NeedProxyPassword and NeedKeyPassword handlers,
        /// kept so a repeated native request does not raise the event again. OnDisconnected clears
        /// all three.
        /// </summary>
        private SecretString cachedPassword;
        private SecretString cachedProxyPassword;
        private SecretString cachedSshKeyPassword;
        /// <summary>
        /// Only the first exception thrown while handling a native callback is stored here; later
        /// ones are dropped.
        /// </summary>
        private Exception callbackException;
        /// <summary>
        /// Native context; IntPtr.Zero means there is no connection, and the operation methods then
        /// do nothing and return IntPtr.Zero.
        /// </summary>
        private IntPtr context;
        /// <summary>
        /// Written by the CALLBACK_RESULT branch of OnCallbackFromNative on the callback thread,
        /// without taking the lock.
        /// </summary>
        private CompletionCode disconnectionReason;
        /// <summary>
        /// Fingerprint accepted once through SshServerAuthentication; later host checks compare
        /// against it instead of raising the event.
        /// </summary>
        private string sshFingerPrint;
        /// <summary>
        /// Certificate hash remembered only when the verify handler answers
        /// SSL_CERTIFICATE_ONE_TIME; later checks compare against it.
        /// </summary>
        private string sslCertificateHash;
        private ConnectionState state;
        /// <summary>
        /// Kept between 1 and 100 by the TransferChannelCount setter and passed to CreateContext as
        /// a byte.
        /// </summary>
        private short transferChannelCount;

        /// <summary>
        /// Defaults: passive mode, port 21, a 50000-byte transfer buffer, TLS on, SSLv3 off,
        /// secured control and data channels, one transfer channel and the Disconnected state.
        /// </summary>
        public FtpClient()
        {
            this.IsPassive = true;
            this.Port = 21;
            this.TransferBufferSize = 50000;
            this.IsSslEnabled = false;
            this.IsTlsEnabled = true;
            this.IsDataChannelSecure = true;
            this.IsControlChannelClear = false;
            this.transferChannelCount = 1;
            this.completedTransfers = new ArrayList();
            this.inProgressTransfers = new Dictionary<IntPtr, TransferProgress>();
            this.idTransferMap = new Dictionary<IntPtr, IntPtr>();
            this.state = ConnectionState.Disconnected;
            this.bufferHandles = new Dictionary<IntPtr, GCHandle>();
        }

        public event EventHandler Completed;
        public event EventHandler Connected;
        public event EventHandler Disconnected;
        public event FileExistsEventHandler FileExist;
        public event LogEventHandler Log;
        public event NeedSecretStringHandler NeedKeyPassword;
        public event NeedSecretStringHandler NeedPassword;
        public event NeedSecretStringHandler NeedProxyPassword;
        public event MultiProgressEventHandler Progress;
        public event SshServerAuthenticationHandler SshServerAuthentication;
        public event SslCertificateVerifyHandler SslCertificateVerify;

        public string Account { get; set; }

        /// <summary>
        /// Counts finished results that have not been collected yet; it does not remove them.
        /// </summary>
        public int CompletedTransferCount
        {
            get
            {
                lock (this)
                {
                    return this.completedTransfers.Count;
                }
            }
        }

        /// <summary>
        /// Reading this property drains the queue. For each returned result it drops the
        /// in-progress record and removes the id mapping unless the result is resumable. A second
        /// read returns an empty array unless new transfers have completed meanwhile.
        /// </summary>
        public FtpResult[] CompletedTransfers
        {
            get
            {
                lock (this)
                {
                    var n = this.completedTransfers.Count;
                    var results = new FtpResult[n];
                    for (var i = 0; i != n; ++i)
                    {
                        var result = (FtpResult)this.completedTransfers[i];
                        results[i] = result;
                        IntPtr transferPtr;
                        if (this.idTransferMap.TryGetValue(result.Id, out transferPtr))
                        {
                            this.inProgressTransfers.Remove(transferPtr);
                        }
                        if (!result.IsResumable)
                        {
                            this.idTransferMap.Remove(result.Id);
                        }
                    }
                    this.completedTransfers.RemoveRange(0,n);
                    return results;
                }
            }
        }

        public IntPtr Context
        {
            get
            {
                lock (this)
                {
                    return this.context;
                }
            }
        }

        /// <summary>
        /// Transfers stay counted until their result is collected, so this includes finished but
        /// uncollected ones.
        /// </summary>
        public int CurrentTransfers
        {
            get
            {
                lock (this)
                {
                    return this.inProgressTransfers.Count;
                }
            }
        }

        public string DebugLogPath { get; set; }

        /// <summary>
        /// Read without the lock; the value is the last code delivered through CALLBACK_RESULT.
        /// </summary>
        public CompletionCode DisconnectionReason => this.disconnectionReason;

        /// <summary>
        /// Returns null while there is no context; otherwise decodes the native UTF-8 home
        /// directory under the lock.
        /// </summary>
        public string HomeDir
        {
            get
            {
                string result = null;
                lock (this)
                {
                    if (this.context != IntPtr.Zero)
                    {
                        result = IxdaZoHelper.StringFromNativeUtf8(
                            FtpNativeAPI.GetHomeDir(this.context));
                    }
                    return result;
                }
            }
        }

        public string Host { get; set; }

        public bool IsCommandReplyLogEnabled { get; set; }

        public bool IsControlChannelClear { get; set; }

        public bool IsDataChannelSecure { get; set; }

        public bool IsPassive { get; set; }

        /// <summary>
        /// Set only in OnConnected, and only when a Connected handler is attached.
        /// </summary>
        public bool IsPauseTransferSupported { get; private set; }

        public bool IsSslEnabled { get; set; }

        public bool IsTlsEnabled { get; set; }

        public bool IsTransferAscii { get; set; }

        public SecretString Password { get; set; }

        public int Port { get; set; }

        public string ProxyHost { get; set; }

        public SecretString ProxyPassword { get; set; }

        public int ProxyPort { get; set; }

        public ProxyResolveHint ProxyResolveHint { get; set; }

        public ProxyType ProxyType { get; set; }

        public string ProxyUser { get; set; }

        public SecurityType Security { get; set; }

        public string SshKeyData { get; set; }

        public SecretString SshKeyPassword { get; set; }

        public string SshKeyPath { get; set; }

        public ConnectionState State => this.state;

        public uint TransferBufferSize { get; set; }

        /// <summary>
        /// Clamps to 1..100; for example, 0 or -5 become 1, 40 stays 40, and 250 becomes 100.
        /// Connect reads it when it creates the context, so a change applies on the next
        /// connection. PauseTransfer only acts when this is 1.
        /// </summary>
        public int TransferChannelCount
        {
            get { return this.transferChannelCount; }
            set
            {
                if (value <= 1)
                {
                    this.transferChannelCount = 1;
                }
                else
                {
                    this.transferChannelCount = value < 100 ? (short)value : (short)100;
                }
            }
        }

        public bool UseAgent { get; set; }

        public string User { get; set; }

        public short VerboseLevel { get; set; }

        /// <summary>
        /// Finds the client that owns a native context. The slot list is copied under its lock and
        /// each client is then locked on its own, so the two locks are never held together here.
        /// Empty slots are skipped, and null is returned when nothing matches.
        /// </summary>
        public static FtpClient InstanceFromContext(IntPtr context)
        {
            object[] snapshot;
            lock (instances)
            {
                snapshot = instances.ToArray();
            }

            {
                for (var n = 0; n < snapshot.Length; ++n)
                {
                    var instance = (FtpClient)snapshot[n];
                    if (instance == null)
                    {
                        continue;
                    }
                    lock (instance)
                    {
                        if (instance.context == context)
                        {
                            return instance;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Ignores ids not present in idTransferMap and clients without a context.
        /// </summary>
        public void Abort(IntPtr transferId)
        {
            lock (this)
            {
                IntPtr transferPtr;

                if (this.idTransferMap.TryGetValue(transferId, out transferPtr))
                {
                    if (this.context != IntPtr.Zero)
                    {
                        FtpNativeAPI.Abort(this.context, transferPtr);
                    }
                }
            }
        }

        /// <summary>
        /// Marks the client Disconnecting first so that new operations are refused, then passes
        /// IntPtr.Zero as the transfer to abort everything running on the context.
        /// </summary>
        public void AbortAll()
        {
            lock (this)
            {
                this.state = ConnectionState.Disconnecting;
                if (this.context != IntPtr.Zero)
                {
                    FtpNativeAPI.Abort(this.context, IntPtr.Zero);
                }
            }
        }

        /// <summary>
        /// Locks the client and then the slot list, the same order OnDisconnected uses. The context
        /// is created with the current free slot as its callback handle. On success the client
        /// takes that slot and freeHandle moves to the next null slot, or to a new slot appended at
        /// the end. For example, a list of [null] with freeHandle 0 becomes [client, null] with
        /// freeHandle 1. A negative native result releases the context and is returned as the
        /// CompletionCode.
        /// </summary>
        public CompletionCode Connect()
        {
            lock (this)
            {
                if (this.context != IntPtr.Zero)
                {
                    // A client already holding a context is rejected without touching the slot
                    // list.
                    return CompletionCode.FAIL_ALREADY_CONNECTED;
                }
                lock (instances)
                {
                    this.context = FtpNativeAPI.CreateContext((ushort)freeHandle, callback,
                        (byte)this.TransferChannelCount, (byte)(this.IsPassive ? 1 : 0));
                    if (this.context == IntPtr.Zero)
                    {
                        return CompletionCode.FAIL_OUT_OF_MEMORY;
                    }
                    // The buffer size is applied to the fresh context before the native Connect
                    // starts.
                    FtpNativeAPI.SetTransferBufferSize(this.context, this.TransferBufferSize);
                    var error = FtpNativeAPI.Connect(this.context);
                    if (error < 0)
                    {
                        FtpNativeAPI.Release(this.context);
                        this.context = IntPtr.Zero;
                        return (CompletionCode)error;
                    }
                    else
                    {
                        // Only Connecting here; OnConnected moves the state to Connected when the
                        // native side reports the connection.
                        this.state = ConnectionState.Connecting;
                        instances[freeHandle] = this;
                        freeHandle = instances.IndexOf(null);
                        if (freeHandle < 0)
                        {
                            freeHandle = instances.Count;
                            instances.Add(null);
                        }
                    }
                }
            }
            return CompletionCode.SUCCESS;
        }

        /// <summary>
        /// Returns the transfer tag, or IntPtr.Zero when there is no context, the client is
        /// disconnecting, or the native side returns no transfer.
        /// </summary>
        public IntPtr Delete(string remotePath)
        {
            lock (this)
            {
                if (this.context != IntPtr.Zero && this.state != ConnectionState.Disconnecting)
                {
                    // The path is queued on the context with item type 1, as for every remote item
                    // here, and its UTF-8 copy is freed right away. Delete then starts one
                    // transfer over the queued items.
                    var pRemotePath = IxdaZoHelper.NativeUtf8FromString(remotePath);
                    FtpNativeAPI.AddItem(this.context, pRemotePath, 1);
                    IxdaZoHelper.FreeNativeUtf8(pRemotePath);
                    var transfer = FtpNativeAPI.Delete(this.context);
                    return this.AddProgressTransfer(transfer);
                }
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Every path is queued before the single Delete call, so one id covers the whole batch. An
        /// empty array still starts Delete with nothing queued, and a null array throws inside the
        /// lock.
        /// </summary>
        public IntPtr Delete(string[] remotePaths)
        {
            lock (this)
            {
                if (this.context != IntPtr.Zero && this.state != ConnectionState.Disconnecting)
                {
                    foreach (var remotePath in remotePaths)
                    {
                        var pRemotePath = IxdaZoHelper.NativeUtf8FromString(remotePath);
                        FtpNativeAPI.AddItem(this.context, pRemotePath, 1);
                        IxdaZoHelper.FreeNativeUtf8(pRemotePath);
                    }
                    var transfer = FtpNativeAPI.Delete(this.context);
                    return this.AddProgressTransfer(transfer);
                }
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Sets Disconnecting before asking the native side, so operations are refused from now on.
        /// The context itself stays until OnDisconnected clears it.
        /// </summary>
        public void Disconnect()
        {
            lock (this)
            {
                this.state = ConnectionState.Disconnecting;
                if (this.context != IntPtr.Zero)
                {
                    FtpNativeAPI.Disconnect(this.context);
                }
            }
        }

        /// <summary>
        /// The array is pinned so that the native side can write into it, with data.Length as the
        /// capacity. The pin stays until OnTransferCompleted matches the result's Buffer to this
        /// address. Passing an array that is still pinned for an unfinished transfer gives the same
        /// address, so bufferHandles.Add throws ArgumentException.
        /// </summary>
        public IntPtr Download(string remotePath, byte[] data)
        {
            lock (this)
            {
                if (this.context != IntPtr.Zero && this.state != ConnectionState.Disconnecting)
                {
                    var pRemotePath = IxdaZoHelper.NativeUtf8FromString(remotePath);
                    var dataHandle = GCHandle.Alloc(data, GCHandleType.Pinned);
                    var bufferPtr = Marshal.UnsafeAddrOfPinnedArrayElement(data, 0);
                    this.bufferHandles.Add(bufferPtr, dataHandle);
                    var transfer = FtpNativeAPI.GetToMem(this.context, bufferPtr, (uint)data.Length, pRemotePath);
                    var transferId = this.AddProgressTransfer(transfer);
                    IxdaZoHelper.FreeNativeUtf8(pRemotePath);
                    return transferId;
                }
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Queues one remote item and starts Get into the destination directory, using the
        /// requested transfer mode and the IsTransferAscii flag.
        /// </summary>
        public IntPtr Download(string remotePath, string destinationDirectoryPath,
            TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
        {
            lock (this)
            {
                if (this.context != IntPtr.Zero && this.state != ConnectionState.Disconnecting)
                {
                    var pRemotePath = IxdaZoHelper.NativeUtf8FromString(remotePath);
                    FtpNativeAPI.AddItem(this.context, pRemotePath, 1);
                    IxdaZoHelper.FreeNativeUtf8(pRemotePath);

                    var pDestinationDirectoryPath = IxdaZoHelper.NativeUtf8FromString(destinationDirectoryPath);
                    var transfer = FtpNativeAPI.Get(this.context, pDestinationDirectoryPath, (byte)transferMode,
                        (byte)(this.IsTransferAscii ? 1 : 0));
                    var transferId = this.AddProgressTransfer(transfer);
                    IxdaZoHelper.FreeNativeUtf8(pDestinationDirectoryPath);
                    return transferId;
                }
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Queues every remote path first, so the single Get and its id cover all of them.
        /// </summary>
        public IntPtr Download(string[] remotePaths, string destinationDirectoryPath,
            TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
        {
            lock (this)
            {
                if (this.context != IntPtr.Zero && this.state != ConnectionState.Disconnecting)
                {
                    foreach (var remotePath in remotePaths)
                    {
                        var pRemotePath = IxdaZoHelper.NativeUtf8FromString(remotePath);
                        FtpNativeAPI.AddItem(this.context, pRemotePath, 1);
                        IxdaZoHelper.FreeNativeUtf8(pRemotePath);
                    }
                    var pDestinationDirectoryPath = IxdaZoHelper.NativeUtf8FromString(destinationDirectoryPath);
                    var transfer = FtpNativeAPI.Get(this.context, pDestinationDirectoryPath, (byte)transferMode,
                        (byte)(this.IsTransferAscii ? 1 : 0));
                    var transferId = this.AddProgressTransfer(transfer);
                    IxdaZoHelper.FreeNativeUtf8(pDestinationDirectoryPath);
                    return transferId;
                }
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Removes only the matching result and stops at once, so the index never runs past the
        /// shrunken list. Tracking is dropped only when the id is still mapped, and the mapping is
        /// kept for resumable results. Returns null if the transfer has not completed or was
        /// already collected.
        /// </summary>
        public IIxdaZoResult GetCompletedTransfer(IntPtr transferId)
        {
            IIxdaZoResult res = null;
            lock (this)
            {
                var n = this.completedTransfers.Count;
                for (var i = 0; i != n; ++i)
                {
                    var result = (FtpResult)this.completedTransfers[i];
                    if (result.Id == transferId)
                    {
                        this.completedTransfers.RemoveAt(i);
                        IntPtr transferPtr;
                        if (this.idTransferMap.TryGetValue(transferId, out transferPtr))
                        {
                            this.inProgressTransfers.Remove(transferPtr);
                            if (!result.IsResumable)
                            {
                                this.idTransferMap.Remove(transferId);
                            }
                        }
                        res = result;
                        break;
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Goes through the CompletedTransfers property, so this also drains the whole queue.
        /// </summary>
        public IIxdaZoResult[] GetCompletedTransfers()
        {
            return this.CompletedTransfers?.OfType<IIxdaZoResult>().ToArray() ?? new IIxdaZoResult[0];
        }

        /// <summary>
        /// Runs the native check on the path as a transfer; its outcome arrives later as a
        /// completed result under the returned id.
        /// </summary>
        public IntPtr IsConnected(string path)
        {
            lock (this)
            {
                if (this.context != IntPtr.Zero && this.state != ConnectionState.Disconnecting)
                {
                    var pPath = IxdaZoHelper.NativeUtf8FromString(path);
                    var transfer = FtpNativeAPI.IsConnected(this.context, pPath);
                    var transferId = this.AddProgressTransfer(transfer);
                    IxdaZoHelper.FreeNativeUtf8(pPath);
                    return transferId;
                }
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// The listing is a transfer like any other; its data comes back through the completed
        /// result for the returned id.
        /// </summary>
        public IntPtr List(string path)
        {
            lock (this)
            {
                if (this.context != IntPtr.Zero && this.state != ConnectionState.Disconnecting)
                {
                    var pPath = IxdaZoHelper.NativeUtf8FromString(path);
                    var transfer = FtpNativeAPI.QueryList(this.context, pPath);
                    var transferId = this.AddProgressTransfer(transfer);
                    IxdaZoHelper.FreeNativeUtf8(pPath);
                    return transferId;
                }
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Queues the remote item and starts a native move into the destination directory with the
        /// given transfer mode.
        /// </summary>
        public IntPtr Move(string remotePath, string remoteDestinationDirectoryPath,
            TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
        {
            lock (this)
            {
                if (this.context != IntPtr.Zero && this.state != ConnectionState.Disconnecting)
                {
                    var pRemotePath = IxdaZoHelper.NativeUtf8FromString(remotePath);
                    FtpNativeAPI.AddItem(this.context, pRemotePath, 1);
                    IxdaZoHelper.FreeNativeUtf8(pRemotePath);

                    var pRemoteDestinationDirectoryPath = IxdaZoHelper.NativeUtf8FromString(remoteDestinationDirectoryPath);
                    var transfer = FtpNativeAPI.Move(this.context, pRemoteDestinationDirectoryPath, (byte)transferMode);
                    var transferId = this.AddProgressTransfer(transfer);
                    IxdaZoHelper.FreeNativeUtf8(pRemoteDestinationDirectoryPath);
                    return transferId;
                }
            }
            return IntPtr.Zero;
        }

        public IntPtr Move(string[] remotePaths, string remoteDestinationDirectoryPath,
            TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
        {
            lock (this)
            {
                if (this.context != IntPtr.Zero && this.state != ConnectionState.Disconnecting)
                {
                    foreach (var remotePath in remotePaths)
                    {
                        var pRemotePath = IxdaZoHelper.NativeUtf8FromString(remotePath);
                        FtpNativeAPI.AddItem(this.context, pRemotePath, 1);
                        IxdaZoHelper.FreeNativeUtf8(pRemotePath);
                    }
                    var pRemoteDestinationDirectoryPath = IxdaZoHelper.NativeUtf8FromString(remoteDestinationDirectoryPath);
                    var transfer = FtpNativeAPI.Move(this.context, pRemoteDestinationDirectoryPath, (byte)transferMode);
                    var transferId = this.AddProgressTransfer(transfer);
                    IxdaZoHelper.FreeNativeUtf8(pRemoteDestinationDirectoryPath);
                    return transferId;
                }
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Starts directory creation as a transfer and returns its tag, or IntPtr.Zero under the
        /// same conditions as the other operations.
        /// </summary>
        public IntPtr NewDir(string path)
        {
            lock (this)
            {
                if (this.context != IntPtr.Zero && this.state != ConnectionState.Disconnecting)
                {
                    var pPath = IxdaZoHelper.NativeUtf8FromString(path);
                    var transfer = FtpNativeAPI.NewDir(this.context, pPath);
                    var transferId = this.AddProgressTransfer(transfer);
                    IxdaZoHelper.FreeNativeUtf8(pPath);
                    return transferId;
                }
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Acts only with a single transfer channel and a known id; the native return value is
        /// discarded, and IsPauseTransferSupported is not consulted.
        /// </summary>
        public void PauseTransfer(IntPtr transferId)
        {
            lock (this)
            {
                if (this.context != IntPtr.Zero && this.TransferChannelCount == 1)
                {
                    IntPtr transferPtr;
                    if (this.idTransferMap.TryGetValue(transferId, out transferPtr))
                    {
                        var ignore = FtpNativeAPI.PauseTransfer(this.context, transferPtr);
                    }
                }
            }
        }

        /// <summary>
        /// Returns a copy, so the caller's object does not change as callbacks update the stored
        /// record. Returns null for unknown ids and for results already collected, whose record is
        /// gone.
        /// </summary>
        public ITransferProgress PeekTransferProgress(IntPtr transferId)
        {
            lock (this)
            {
                IntPtr transferPtr;
                TransferProgress r;
                if (this.idTransferMap.TryGetValue(transferId, out transferPtr))
                {
                    if (this.inProgressTransfers.TryGetValue(transferPtr, out r))
                    {
                        return new TransferProgress { Completed = r.Completed, Progress = r.Progress, Size = r.Size };
                    }
                }
            }
            return null;
        }

        public IntPtr Rename(string path, string newName,
            TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
        {
            lock (this)
            {
                if (this.context != IntPtr.Zero && this.state != ConnectionState.Disconnecting)
                {
                    var pPath = IxdaZoHelper.NativeUtf8FromString(path);
                    var pNewName = IxdaZoHelper.NativeUtf8FromString(newName);
                    var transfer = FtpNativeAPI.Rename(this.context, pPath, pNewName, (byte)transferMode);
                    var transferId = this.AddProgressTransfer(transfer);
                    IxdaZoHelper.FreeNativeUtf8(pPath);
                    IxdaZoHelper.FreeNativeUtf8(pNewName);
                    return transferId;
                }
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Resumes a stopped transfer, queueing each path in overwritePaths first, then continuing
        /// with Resume flag 0 and registering the returned transfer. Returns IntPtr.Zero when the
        /// id is unknown or there is no usable connection.
        /// </summary>
        public IntPtr Resume(IntPtr transferId, string[] overwritePaths)
        {
            lock (this)
            {
                if (this.context != IntPtr.Zero && this.state != ConnectionState.Disconnecting)
                {
                    IntPtr transferPtr;
                    if (this.idTransferMap.TryGetValue(transferId, out transferPtr))
                    {
                        // The item type for the queued paths depends on the stopped transfer: a
                        // native item type of 6 gives 0, and any other value gives 1.
                        var overwriteType = (byte)(FtpNativeAPI.GetTransferItemType(transferPtr) ==
                            6 ? 0 : 1);
                        foreach (var overwritePath in overwritePaths)
                        {
                            var pOverwritePath = IxdaZoHelper.NativeUtf8FromString(overwritePath);
                            FtpNativeAPI.AddItem(this.context, pOverwritePath, overwriteType);
                            IxdaZoHelper.FreeNativeUtf8(pOverwritePath);
                        }
                        transferPtr = FtpNativeAPI.Resume(this.context, transferPtr, 0);
                        // If the resumed transfer reports a tag that is already mapped,
                        // AddProgressTransfer keeps the existing mapping and still returns the
                        // tag.
                        transferId = this.AddProgressTransfer(transferPtr);
                        return transferId;
                    }
                }
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Resumes with flag 1 and queues no paths.
        /// </summary>
        public IntPtr ResumeOverwriteAll(IntPtr transferId)
        {
            lock (this)
            {
                if (this.context != IntPtr.Zero && this.state != ConnectionState.Disconnecting)
                {
                    IntPtr transferPtr;
                    if (this.idTransferMap.TryGetValue(transferId, out transferPtr))
                    {
                        transferPtr = FtpNativeAPI.Resume(this.context, transferPtr, 1);
                        transferId = this.AddProgressTransfer(transferPtr);
                        return transferId;
                    }
                }
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Same native call as Resume with an empty path list: flag 0 and nothing queued.
        /// </summary>
        public IntPtr ResumeSkipAll(IntPtr transferId)
        {
            lock (this)
            {
                if (this.context != IntPtr.Zero && this.state != ConnectionState.Disconnecting)
                {
                    IntPtr transferPtr;
                    if (this.idTransferMap.TryGetValue(transferId, out transferPtr))
                    {
                        transferPtr = FtpNativeAPI.Resume(this.context, transferPtr, 0);
                        transferId = this.AddProgressTransfer(transferPtr);
                        return transferId;
                    }
                }
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Unlike PauseTransfer, this does not check the channel count.
        /// </summary>
        public void UnpauseTransfer(IntPtr transferId)
        {
            lock (this)
            {
                if (this.context != IntPtr.Zero)
                {
                    IntPtr transferPtr;
                    if (this.idTransferMap.TryGetValue(transferId, out transferPtr))
                    {
                        FtpNativeAPI.UnpauseTransfer(this.context, transferPtr);
                    }
                }
            }
        }

        /// <summary>
        /// Pins data the same way Download(byte[]) does and starts PutFromMem with data.Length
        /// bytes. The pin is freed in OnTransferCompleted when the result's Buffer matches.
        /// </summary>
        public IntPtr Upload(byte[] data, string remotePath)
        {
            lock (this)
            {
                if (this.context != IntPtr.Zero && this.state != ConnectionState.Disconnecting)
                {
                    var pRemotePath = IxdaZoHelper.NativeUtf8FromString(remotePath);
                    var dataHandle = GCHandle.Alloc(data, GCHandleType.Pinned);
                    var bufferPtr = Marshal.UnsafeAddrOfPinnedArrayElement(data, 0);
                    this.bufferHandles.Add(bufferPtr, dataHandle);
                    var transfer = FtpNativeAPI.PutFromMem(this.context, pRemotePath, bufferPtr, (uint)data.Length);
                    var transferId = this.AddProgressTransfer(transfer);
                    IxdaZoHelper.FreeNativeUtf8(pRemotePath);
                    return transferId;
                }
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Local paths are queued with item type 0, unlike the remote items elsewhere. Put then
        /// sends them into the remote directory with the transfer mode and the ASCII flag.
        /// </summary>
        public IntPtr Upload(string path, string remoteDestinationDirectoryPath,
            TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
        {
            lock (this)
            {
                if (this.context != IntPtr.Zero && this.state != ConnectionState.Disconnecting)
                {
                    var pPath = IxdaZoHelper.NativeUtf8FromString(path);
                    FtpNativeAPI.AddItem(this.context, pPath, 0);
                    IxdaZoHelper.FreeNativeUtf8(pPath);

                    var pRemoteDestinationDirectoryPath = IxdaZoHelper.NativeUtf8FromString(remoteDestinationDirectoryPath);
                    var transfer = FtpNativeAPI.Put(this.context, pRemoteDestinationDirectoryPath, (byte)transferMode,
                        (byte)(this.IsTransferAscii ? 1 : 0));
                    var transferId = this.AddProgressTransfer(transfer);
                    IxdaZoHelper.FreeNativeUtf8(pRemoteDestinationDirectoryPath);
                    return transferId;
                }
            }
            return IntPtr.Zero;
        }

        public IntPtr Upload(string[] paths, string remoteDestinationDirectoryPath,
            TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
        {
            lock (this)
            {
                if (this.context != IntPtr.Zero && this.state != ConnectionState.Disconnecting)
                {
                    foreach (var path in paths)
                    {
                        var pPath = IxdaZoHelper.NativeUtf8FromString(path);
                        FtpNativeAPI.AddItem(this.context, pPath, 0);
                        IxdaZoHelper.FreeNativeUtf8(pPath);
                    }
                    var pRemoteDestinationDirectoryPath = IxdaZoHelper.NativeUtf8FromString(remoteDestinationDirectoryPath);
                    var transfer = FtpNativeAPI.Put(this.context, pRemoteDestinationDirectoryPath, (byte)transferMode,
                        (byte)(this.IsTransferAscii ? 1 : 0));
                    var transferId = this.AddProgressTransfer(transfer);
                    IxdaZoHelper.FreeNativeUtf8(pRemoteDestinationDirectoryPath);
                    return transferId;
                }
            }
            return IntPtr.Zero;
        }

        #region Private

        /// <summary>
        /// Single entry point for every native callback. handle is the slot index given to
        /// CreateContext, and p is a plain value or a pointer to an argument struct, depending on
        /// method. Requests return their answer, and all other methods return 0. Exceptions are
        /// stored with RecordCallbackException instead of reaching native code, and then 0 is
        /// returned.
        /// </summary>
        private static long OnCallbackFromNative(ushort handle, ushort method, long p)
        {
            FtpClient instance;

            lock (instances)
            {
                instance = (FtpClient)instances[handle];
            }

            try
            {
                switch ((MethodId)method)
                {
                case MethodId.CALLBACK_NEED_STRING:
                    return instance.OnNeedString((ushort)p).ToInt64();
                case MethodId.CALLBACK_RELEASE_STRING:
                    // OnReleaseString frees the pointer passed here with Marshal.FreeHGlobal.
                    instance.OnReleaseString((IntPtr)p);
                    break;
                case MethodId.CALLBACK_NEED_VALUE:
                    return instance.OnNeedValue((ushort)p);
                case MethodId.CALLBACK_RESULT:
                    instance.disconnectionReason = (CompletionCode)p;
                    break;
                case MethodId.CALLBACK_DISCONNECTED:
                    instance.OnDisconnected();
                    break;
                case MethodId.CALLBACK_LOG:
                    var logArgs = (CallbackArgsLog)
                        Marshal.PtrToStructure((IntPtr)p, typeof(CallbackArgsLog));
                    instance.OnLog(logArgs.Type, logArgs.Text);
                    break;
                case MethodId.CALLBACK_FILE_EXISTS:
                    return instance.OnFileExists((IntPtr)p);
                case MethodId.CALLBACK_SSH_SERVER_AUTHENTICATION:
                    var sshServerAuthenticationArgs = (CallbackArgsSshServerAuthentication)
                        Marshal.PtrToStructure((IntPtr)p, typeof(CallbackArgsSshServerAuthentication));
                    return instance.OnSshServerAuthentication(sshServerAuthenticationArgs.Code,
                        sshServerAuthenticationArgs.FingerPrint);
                case MethodId.CALLBACK_SSL_CERTIFICATE_VERIFY:
                    var sslCertificateVerifyArgs = (CallbackArgsSslCertificateVerify)
                        Marshal.PtrToStructure((IntPtr)p, typeof(CallbackArgsSslCertificateVerify));
                    return instance.OnSslCertificateVerify(sslCertificateVerifyArgs.Reason,
                        sslCertificateVerifyArgs.CertificateDer, (int)sslCertificateVerifyArgs.Size);
                case MethodId.CALLBACK_CONNECTED:
                    instance.OnConnected();
                    break;
                case MethodId.CALLBACK_TRANSFER_COMPLETED:
                    instance.OnTransferCompleted((IntPtr)p);
                    break;
                // The struct's Index field is passed along, but OnProgress does not use it.
                case MethodId.CALLBACK_PROGRESS_2:
                    var progress2Args = (CallbackArgsProgress2)
                        Marshal.PtrToStructure((IntPtr)p, typeof(CallbackArgsProgress2));
                    instance.OnProgress(progress2Args.Transfer, progress2Args.Progress,
                        progress2Args.Size, progress2Args.Index);
                    break;
                default:
                    break;
                }
            }
            catch (Exception e)
            {
                instance.RecordCallbackException(e);
            }

            return 0;
        }

        /// <summary>
        /// Queued on the thread pool by OnDisconnected, so the native context is released away from
        /// the callback that reported the disconnection.
        /// </summary>
        private static void ReleaseContext(object info)
        {
            FtpNativeAPI.Release((IntPtr)info);
        }

        /// <summary>
        /// Registers a newly started native transfer: a progress record keyed by the pointer, and
        /// the tag-to-pointer mapping. A zero pointer means nothing started and yields IntPtr.Zero.
        /// A tag that is already mapped keeps its old mapping, but a pointer that is already
        /// tracked makes the first Add throw to the caller.
        /// </summary>
        private IntPtr AddProgressTransfer(IntPtr transfer)
        {
            if (transfer != IntPtr.Zero)
            {
                this.inProgressTransfers.Add(transfer, new TransferProgress());
                var transferId = FtpNativeAPI.GetTransferTag(transfer);
                try
                {
                    this.idTransferMap.Add(transferId, transfer);
                }
                catch (ArgumentException)
                {
                    // The transfer id is already known; ignore it.
                }
                return transferId;
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// The state changes without the lock. The pause capability is only queried when a
        /// Connected handler is attached. The event is raised after the lock is released.
        /// </summary>
        private void OnConnected()
        {
            this.state = ConnectionState.Connected;

            if (this.Connected != null)
            {
                lock (this)
                {
                    if (this.context != IntPtr.Zero)
                    {
                        this.IsPauseTransferSupported = FtpNativeAPI.IsPauseSupported(this.context) == 1;
                    }
                }

                this.Connected(this, null);
            }
        }

        /// <summary>
        /// The context is queued for release and cleared, the state reset and the cached secrets
        /// dropped, all under the lock. The event is then raised outside it. Last, the slot is
        /// emptied and freeHandle reset to the lowest null slot; for example, [A, B, null] with
        /// freeHandle 2 becomes [null, B, null] with freeHandle 0 when A disconnects.
        /// </summary>
        private void OnDisconnected()
        {
            lock (this)
            {
                var ignore = ThreadPool.QueueUserWorkItem(ReleaseContext, this.context);
                this.context = IntPtr.Zero;
                this.state = ConnectionState.Disconnected;
                this.cachedPassword = null;
                this.cachedProxyPassword = null;
                this.cachedSshKeyPassword = null;
            }

            this.Disconnected?.Invoke(this, null);

            lock (instances)
            {
                var index = instances.IndexOf(this);
                instances[index] = null;
                freeHandle = instances.IndexOf(null);
            }
        }

        /// <summary>
        /// Passes the handler's answer to native code as a ushort; without a handler the answer is
        /// 0.
        /// </summary>
        private ushort OnFileExists(IntPtr utf8FileName)
        {
            if (this.FileExist != null)
            {
                var path = IxdaZoHelper.StringFromNativeUtf8(utf8FileName);
                return (ushort)this.FileExist(this, path);
            }

            return 0;
        }

        private void OnLog(ushort logType, IntPtr utf8Text)
        {
            if (this.Log != null)
            {
                var text = IxdaZoHelper.StringFromNativeUtf8(utf8Text);
                this.Log(this, (LogType)logType, text);
            }
        }

        /// <summary>
        /// Answers native string requests from the properties, or IntPtr.Zero for unknown ids. Each
        /// secret is taken from its property, then from its cache, and only then from its event.
        /// Whatever the handler returns is cached, so a null answer leads to asking again on the
        /// next request. Handlers run while the client is locked.
        /// </summary>
        private IntPtr OnNeedString(ushort stringId)
        {
            lock (this)
            {
                switch ((StringId)stringId)
                {
                case StringId.ID_STRING_USER:
                    return IxdaZoHelper.NativeUtf8FromString(this.User);
                case StringId.ID_STRING_HOST:
                    return IxdaZoHelper.NativeUtf8FromString(this.Host);
                case StringId.ID_STRING_PASSWORD:
                    {
                        var password = this.Password ?? this.cachedPassword;
                        if (password == null && this.NeedPassword != null)
                        {
                            password = this.NeedPassword(this);
                            this.cachedPassword = password;
                        }
                        return password != null ? password.Get() : IntPtr.Zero;
                    }

                case StringId.ID_STRING_ACCOUNT:
                    return IxdaZoHelper.NativeUtf8FromString(this.Account);
                case StringId.ID_STRING_PROXY_HOST:
                    return IxdaZoHelper.NativeUtf8FromString(this.ProxyHost);
                case StringId.ID_STRING_PROXY_USER:
                    return IxdaZoHelper.NativeUtf8FromString(this.ProxyUser);
                case StringId.ID_STRING_PROXY_PASSWORD:
                    {
                        var proxyPassword = this.ProxyPassword ?? this.cachedProxyPassword;
                        if (proxyPassword == null && this.NeedProxyPassword != null)
                        {
                            proxyPassword = this.NeedProxyPassword(this);
                            this.cachedProxyPassword = proxyPassword;
                        }
                        return proxyPassword != null ? proxyPassword.Get() : IntPtr.Zero;
                    }

                case StringId.ID_STRING_PROXY_SSH_KEY_TEXT:
                    return IxdaZoHelper.NativeUtf8FromString(this.SshKeyData);
                case StringId.ID_STRING_PROXY_SSH_KEY_PATH:
                    return IxdaZoHelper.NativeUtf8FromString(this.SshKeyPath);
                case StringId.ID_STRING_PROXY_SSH_KEY_PASSWORD:
                    {
                        var sshKeyPassword = this.SshKeyPassword ?? this.cachedSshKeyPassword;
                        if (sshKeyPassword == null && this.NeedKeyPassword != null)
                        {
                            sshKeyPassword = this.NeedKeyPassword(this);
                            this.cachedSshKeyPassword = sshKeyPassword;
                        }
                        return sshKeyPassword != null ? sshKeyPassword.Get() : IntPtr.Zero;
                    }

                case StringId.ID_STRING_SSH_KNOWNHOSTS_PATH:
                    return IxdaZoHelper.NativeUtf8FromString(IxdaZo.SshKnownHostsPath);
                case StringId.ID_STRING_SSL_CERTIFICATE_KNOWNHOSTS_PATH:
                    return IxdaZoHelper.NativeUtf8FromString(IxdaZo.SslCertificateKnownHostsPath);
                case StringId.ID_STRING_DEBUG_LOG_PATH:
                    return IxdaZoHelper.NativeUtf8FromString(this.DebugLogPath);
                default:
                    return IntPtr.Zero;
                }
            }
        }

        /// <summary>
        /// Answers native numeric requests, or 0 for unknown ids. Several flags are inverted:
        /// IsControlChannelClear true gives 0 for a secure control channel, IsTlsEnabled true gives
        /// 0 for disable-TLS, and IsCommandReplyLogEnabled true gives 0 for no-reply-log. Security
        /// None gives USE_SSL 0, Explicit gives USE_SSL 1 and implicit 0, and Implicit gives 1 for
        /// both.
        /// </summary>
        private long OnNeedValue(ushort valueId)
        {
            lock (this)
            {
                switch ((ValueId)valueId)
                {
                case ValueId.ID_VALUE_PORT:
                    return this.Port;
                case ValueId.ID_VALUE_PROXY_PORT:
                    return this.ProxyPort;
                case ValueId.ID_VALUE_PROXY_TYPE:
                    return (long)this.ProxyType;
                case ValueId.ID_VALUE_PROXY_RESOLVE_HINT:
                    return (long)this.ProxyResolveHint;
                case ValueId.ID_VALUE_USE_SSL:
                    return this.Security == SecurityType.None ? 0 : 1;
                case ValueId.ID_VALUE_FTP_SSL_IS_IMPLICIT:
                    return this.Security == SecurityType.Implicit ? 1 : 0;
                case ValueId.ID_VALUE_FTP_SECURE_CONTROL_CHANNEL:
                    return this.IsControlChannelClear ? 0 : 1;
                case ValueId.ID_VALUE_FTP_SECURE_DATA_CHANNEL:
                    return this.IsDataChannelSecure ? 1 : 0;
                case ValueId.ID_VALUE_SSL_DISABLE_TLS:
                    return this.IsTlsEnabled ? 0 : 1;
                case ValueId.ID_VALUE_SSL_ENABLE_SSL_V3:
                    return this.IsSslEnabled ? 1 : 0;
                case ValueId.ID_VALUE_VERBOSE_LEVEL:
                    return this.VerboseLevel;
                case ValueId.ID_VALUE_NO_COMMAND_REPLY_LOG:
                    return this.IsCommandReplyLogEnabled ? 0 : 1;
                case ValueId.ID_VALUE_USE_AGENT:
                    return this.UseAgent ? 1 : 0;
                default:
                    return 0;
                }
            }
        }

        /// <summary>
        /// Updates the stored record under the lock, converting the ulong counts to long, then
        /// raises Progress outside it with the public tag rather than the pointer. The event is
        /// raised even for transfers this client does not track.
        /// </summary>
        private void OnProgress(IntPtr transfer, ulong progress, ulong size, ushort index)
        {
            lock (this)
            {
                TransferProgress r;
                if (this.inProgressTransfers.TryGetValue(transfer, out r))
                {
                    r.Progress = (long)progress;
                    r.Size = (long)size;
                }
            }
            this.Progress?.Invoke(this, FtpNativeAPI.GetTransferTag(transfer), progress, size);
        }

        private void OnReleaseString(IntPtr str)
        {
            Marshal.FreeHGlobal(str);
        }

        /// <summary>
        /// Once a fingerprint is stored, later checks return 5 on an exact match and 4 otherwise,
        /// without asking the handler. With no stored value and no handler the result is 4. Any
        /// handler answer other than SSH_DENY stores the fingerprint and is returned as a short.
        /// </summary>
        private short OnSshServerAuthentication(ushort code, IntPtr utf8FingerPrint)
        {
            lock (this)
            {
                var fingerPrint = IxdaZoHelper.StringFromNativeUtf8(utf8FingerPrint);
                if (this.sshFingerPrint != null)
                {
                    return string.Compare(fingerPrint, this.sshFingerPrint) == 0 ? (short)5 : (short)4;
                }
                else if (this.SshServerAuthentication != null)
                {
                    var action = this.SshServerAuthentication(this, (SshServerAuthenticationCode)code, fingerPrint);
                    if (action != SshServerAuthenticationResponse.SSH_DENY)
                    {
                        this.sshFingerPrint = fingerPrint;
                    }
                    return (short)action;
                }
            }
            return (short)4;
        }

        /// <summary>
        /// Copies certificateSize bytes of native DER data into a managed array and builds the
        /// certificate from it. A stored hash short-circuits the check to 5 on a match and 4
        /// otherwise. Only the SSL_CERTIFICATE_ONE_TIME answer is remembered, so other answers
        /// raise the event again next time. Without a handler the result is 4.
        /// </summary>
        private short OnSslCertificateVerify(ushort reason, IntPtr certificateDer, int certificateSize)
        {
            lock (this)
            {
                var certificateBuffer = new byte[certificateSize];
                Marshal.Copy(certificateDer, certificateBuffer, 0, certificateSize);

                var certificate = new X509Certificate(certificateBuffer);

                if (this.sslCertificateHash != null)
                {
                    return string.Compare(certificate.GetCertHashString(), this.sslCertificateHash) == 0 ? (short)5 : (short)4;
                }
                else if (this.SslCertificateVerify != null)
                {
                    var action = this.SslCertificateVerify(this, (SslCertificateVerifyCode)reason, certificate);
                    if (action == SslCertificateVerifyResponse.SSL_CERTIFICATE_ONE_TIME)
                    {
                        this.sslCertificateHash = certificate.GetCertHashString();
                    }
                    return (short)action;
                }
            }
            return (short)4;
        }

        /// <summary>
        /// Queues the result and marks the progress record complete with the final native size and
        /// progress. The record stays until the result is collected, so PeekTransferProgress
        /// reports Completed. Completed is raised outside the lock with null arguments, so callers
        /// then poll GetCompletedTransfer or GetCompletedTransfers.
        /// </summary>
        private void OnTransferCompleted(IntPtr transfer)
        {
            lock (this)
            {
                var result = new FtpResult(transfer);
                this.completedTransfers.Add(result);
                TransferProgress transferProgress;
                if (this.inProgressTransfers.TryGetValue(transfer, out transferProgress))
                {
                    transferProgress.Completed = true;
                    transferProgress.Size = FtpNativeAPI.GetTransferSize(transfer);
                    transferProgress.Progress = FtpNativeAPI.GetTransferProgress(transfer);
                }

                // Only memory transfers report a buffer; its address is the key under which
                // Download(byte[]) or Upload(byte[]) stored the pin.
                IntPtr bufferPtr = result.Buffer;
                if (bufferPtr != IntPtr.Zero)
                {
                    GCHandle dataHandle;
                    if (this.bufferHandles.TryGetValue(bufferPtr, out dataHandle))
                    {
                        dataHandle.Free();
                        this.bufferHandles.Remove(bufferPtr);
                    }
                }
            }

            this.Completed?.Invoke(this, null);
        }

        /// <summary>
        /// Keeps the first callback exception only; it runs without the lock.
        /// </summary>
        private void RecordCallbackException(Exception e)
        {
            if (this.callbackException == null)
            {
                this.callbackException = e;
            }
        }

        /// <summary>
        /// Slot 0 starts empty with freeHandle 0, so the first Connect registers at handle 0.
        /// </summary>
        static FtpClient()
        {
            instances = new ArrayList();
            freeHandle = 0;
            instances.Add(null);
            callback = OnCallbackFromNative;
        }

        /// <summary>
        /// The delegate handed to CreateContext is held in a static field so the garbage collector
        /// cannot reclaim it while native code can still call it.
        /// </summary>
        private static CallbackFromNative callback;
        private static int freeHandle;
        /// <summary>
        /// Index equals the native callback handle; null entries are free slots for the next
        /// Connect.
        /// </summary>
        private static ArrayList instances;

        #endregion

        public enum SecurityType
        {
            None,
            Explicit,
            Implicit
        }

        /// <summary>
        /// Mutable record updated in place inside inProgressTransfers; PeekTransferProgress gives
        /// callers copies of it.
        /// </summary>
        public class TransferProgress : ITransferProgress
        {
            public TransferProgress()
            {
            }

            public bool Completed { get; set; }
            public long Progress { get; set; }
            public long Size { get; set; }
        }
    }
}
