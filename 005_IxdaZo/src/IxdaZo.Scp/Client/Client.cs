/*
 * Wraps a native SCP/SSH library so managed code can run remote file operations and get their
 * results back. Each connected ScpClient owns one native context, created in Connect and released
 * on a thread-pool thread once the native side reports disconnection. Operation methods register
 * their source paths with AddItem and then make one native operation call. That call returns a
 * transfer handle, which AddProgressTransfer records and turns into the tag id given to the
 * caller. One static callback receives every native notification, keyed by the ushort handle
 * passed at context creation, which is the client's index in the static instances list. The
 * callback routes each notification to that client for credentials, settings, host checks,
 * progress and completion, and completed results wait in a list until the caller harvests them.
 */
namespace IxdaZo
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Security.Cryptography.X509Certificates;


    /// <summary>
    /// Per-client state is guarded by lock(this), and the shared instances list by lock(instances);
    /// Connect takes lock(this) before lock(instances).
    /// </summary>
    public class ScpClient : IIxdaZoRemoteCopyClient
    {
        /// <summary>
        /// Live progress record for one native transfer: OnProgress fills in the byte counts and
        /// OnTransferCompleted sets the final totals. PeekTransferProgress hands out this same
        /// object rather than a copy, so a caller holding it sees later updates.
        /// </summary>
        public class TransferProgress : ITransferProgress
        {
            public bool Completed { get; set; }
            public long Progress { get; set; }
            public long Size { get; set; }
        }

        /// <summary>
        /// The delegate is kept in a static field so it stays reachable, and the garbage collector
        /// cannot reclaim it while native code holds a pointer to it; every context gets this same
        /// delegate.
        /// </summary>
        private static CallbackFromNative callback;
        /// <summary>
        /// Index in instances of the slot the next Connect will claim; it is passed to
        /// CreateContext as the native handle, so callbacks can find their client by indexing
        /// instances.
        /// </summary>
        private static int freeHandle = 0;
        /// <summary>
        /// Slot table where a client's index is its native handle; null marks a free slot, and the
        /// static constructor seeds one null slot so that handle 0 is usable.
        /// </summary>
        private static ArrayList instances;

        /// <summary>
        /// ScpResult objects, appended by OnTransferCompleted in completion order; each stays here
        /// until CompletedTransfers or GetCompletedTransfer removes it.
        /// </summary>
        private readonly ArrayList completedTransfers;
        /// <summary>
        /// Keyed by native transfer handle; AddProgressTransfer adds the entry, and it stays after
        /// completion, marked Completed, until the result is harvested.
        /// </summary>
        private readonly Dictionary<IntPtr, TransferProgress> inProgressTransfers;
        // maps the tag id to the transfer handle.
        private readonly Dictionary<IntPtr, IntPtr> idTransferMap;

        /// <summary>
        /// The catch in OnCallbackFromNative keeps handler exceptions from leaving the callback,
        /// and the first such exception is stored here; later ones are dropped.
        /// </summary>
        private Exception callbackException;
        /// <summary>
        /// Native context pointer; IntPtr.Zero means no connection, and each method that talks to
        /// native code checks it under lock(this) first.
        /// </summary>
        private IntPtr context;

        /// <summary>
        /// Cached so a value set before connecting can still be applied: Connect pushes it to the
        /// new context.
        /// </summary>
        private bool isShowingHiddenFiles;
        /// <summary>
        /// Fingerprint of the first host key the user did not deny; once it is set, later checks
        /// compare against it without raising SshServerAuthentication.
        /// </summary>
        private string sshFingerPrint;
        /// <summary>
        /// Set only when the user answers SSL_CERTIFICATE_ONE_TIME; afterwards a certificate with
        /// the same hash string is answered ALWAYS and any other is denied.
        /// </summary>
        private string sslCertificateHash;

        // Default state. 
        private ConnectionState state = ConnectionState.Disconnected;

        /// <summary>
        /// Starts the slot table as [null] with freeHandle 0, so the first Connect claims index 0.
        /// </summary>
        static ScpClient()
        {
            ScpClient.instances = new ArrayList();
            instances.Add(null);
            ScpClient.freeHandle = 0;

            callback = new CallbackFromNative(OnCallbackFromNative);
        }

        /// <summary>
        /// The defaults are port 22 and a 50000-byte buffer. The buffer size reaches native code
        /// only in Connect through SetTransferBufferSize, so changing it later does not affect a
        /// context that already exists.
        /// </summary>
        public ScpClient()
        {
            this.Port = 22; // default SSH port

            this.TransferBufferSize = 50000;

            this.completedTransfers = new ArrayList();
            this.inProgressTransfers = new Dictionary<IntPtr, TransferProgress>();
            this.idTransferMap = new Dictionary<IntPtr, IntPtr>();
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

        /// <summary>
        /// Counts only the results still waiting to be harvested, not every transfer that has ever
        /// completed.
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

        // Returns the completed transfer results. Once harvested, the completed transfer
        // are  no longer in the completed transfer list. The accumulation of unread transfers
        // would create memory leak.
        public ScpResult[] CompletedTransfers
        {
            // Draining read: every result is returned once, and its bookkeeping entries are
            // removed. OnTransferCompleted also takes lock(this), so no result can be added
            // partway through the loop.
            get
            {
                lock (this)
                {
                    int len = this.completedTransfers.Count;
                    ScpResult[] results = new ScpResult[len];
                    for (int i = 0; i < len; i++)
                    {
                        // clean the client data of the completed transfer
                        ScpResult result = (ScpResult)this.completedTransfers[i];
                        results[i] = result;

                        IntPtr transfer;
                        // remove the transfer if succeed
                        if (this.idTransferMap.TryGetValue(result.Id, out transfer))
                        {
                            this.inProgressTransfers.Remove(transfer);
                        }

                        // only non-resumable transfer must be removed from the idTransferMap
                        if (!result.IsResumable)
                        {
                            this.idTransferMap.Remove(result.Id);
                        }
                    }

                    // Removes exactly the len entries just copied; with no pending results, len is
                    // 0 and nothing is removed.
                    this.completedTransfers.RemoveRange(0, len);

                    return results;
                }
            }
        }

        /// <summary>
        /// Read without a lock; the value is IntPtr.Zero before Connect, after a failed Connect and
        /// after disconnection.
        /// </summary>
        public IntPtr Context
        {
            get
            {
                return this.context;
            }
        }

        /// <summary>
        /// Counts inProgressTransfers entries. These include transfers that have completed but
        /// whose results are not yet harvested, because entries are removed only at harvest.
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

        /// <summary>
        /// Holds the last completion code the native side sent with CALLBACK_RESULT.
        /// </summary>
        public CompletionCode DisconnectionReason { get; private set; }

        /// <summary>
        /// Returns null when no context exists; otherwise it asks native code on every read and
        /// converts the UTF-8 result.
        /// </summary>
        public string HomeDir
        {
            get
            {
                string hd = null;

                lock (this)
                {
                    if (this.context != IntPtr.Zero)
                    {
                        hd = IxdaZoHelper.StringFromNativeUtf8(ScpNativeAPI.GetHomeDir(this.context));
                    }
                }

                return hd;
            }
        }

        public string Host { get; set; }

        /// <summary>
        /// The setter always caches the value and also sends it to native code as byte 1 or 0 when
        /// a context exists; otherwise Connect applies it later.
        /// </summary>
        public bool IsShowingHiddenFiles
        {
            get
            {
                return this.isShowingHiddenFiles;
            }

            set
            {
                lock (this)
                {
                    this.isShowingHiddenFiles = value;
                    if (this.context != IntPtr.Zero)
                    {
                        ScpNativeAPI.SetShowHidden(this.context, (byte)(this.isShowingHiddenFiles ? 1 : 0));
                    }
                }
            }
        }

        public SecretString Password { get; set; }

        public int Port { get; set; }

        public string ProxyHost { get; set; }

        public SecretString ProxyPassword { get; set; }

        public int ProxyPort { get; set; }

        public ProxyResolveHint ProxyResolveHint { get; set; }

        public ProxyType ProxyType { get; set; }

        public string ProxyUser { get; set; }

        public string SshKeyData { get; set; }

        public SecretString SshKeyPassword { get; set; }

        public string SshKeyPath { get; set; }

        /// <summary>
        /// Moves from Disconnected to Connecting on a successful Connect, to Connected on
        /// CALLBACK_CONNECTED, to Disconnecting through Disconnect or AbortAll, and back to
        /// Disconnected in OnDisconnected.
        /// </summary>
        public ConnectionState State
        {
            get
            {
                return this.state;
            }
        }

        // In bytes. Actual transfer chunk
        public int TransferBufferSize { get; set; }

        /// <summary>
        /// Fixed at one channel per client.
        /// </summary>
        public int TransferChannelCount
        {
            get
            {
                return 1;
            }
        }

        public bool UseAgent { get; set; }

        public string User { get; set; }

        public short VerboseLevel { get; set; }

        /// <summary>
        /// Copies the slot table under lock(instances) and scans the copy, locking each client only
        /// while it compares that client's context. This way the lock on the list is never held
        /// while instance locks are taken. Returns the first match, or null.
        /// </summary>
        public static ScpClient InstanceFromContext(IntPtr context)
        {
            object[] snapshot;
            lock (instances)
            {
                snapshot = instances.ToArray();
            }

            {
                int end = snapshot.Length;
                for (int indx = 0; indx < end; indx++)
                {
                    ScpClient instance = (ScpClient)snapshot[indx];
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
        /// The tag is first translated to the native transfer handle; an unknown tag or a missing
        /// context makes the call do nothing.
        /// </summary>
        public void Abort(IntPtr transferId)
        {
            lock (this)
            {
                IntPtr idTransfer;
                if (this.idTransferMap.TryGetValue(transferId, out idTransfer))
                {
                    if (this.context != IntPtr.Zero)
                    {
                        ScpNativeAPI.Abort(this.context, idTransfer);
                    }
                }
            }
        }

        /// <summary>
        /// Passing IntPtr.Zero as the transfer asks native Abort to act on the whole context. The
        /// state becomes Disconnecting even when there is no context.
        /// </summary>
        public void AbortAll()
        {
            lock (this)
            {
                this.state = ConnectionState.Disconnecting;
                if (this.context != IntPtr.Zero)
                {
                    ScpNativeAPI.Abort(this.context, IntPtr.Zero);
                }
            }
        }

        /// <summary>
        /// Returns FAIL_ALREADY_CONNECTED when a context exists. A null context from CreateContext
        /// is reported as FAIL_OUT_OF_MEMORY, and a negative native connect code is returned as the
        /// CompletionCode itself.
        /// </summary>
        public CompletionCode Connect()
        {
            lock (this)
            {
                if (this.context != IntPtr.Zero)
                {
                    return CompletionCode.FAIL_ALREADY_CONNECTED;
                }

                lock (instances)
                {
                    // Creates the context under lock(instances), so freeHandle cannot change
                    // between reading it here and claiming its slot further down.
                    this.context = ScpNativeAPI.CreateContext((ushort)ScpClient.freeHandle, ScpClient.callback);

                    if (this.context == IntPtr.Zero)
                    {
                        return CompletionCode.FAIL_OUT_OF_MEMORY;
                    }

                    ScpNativeAPI.SetTransferBufferSize(this.context, this.TransferBufferSize);

                    short code = ScpNativeAPI.Connect(this.context);

                    // On failure the context is released and zeroed, so a later Connect starts
                    // from scratch and the slot stays free.
                    if (code < 0)
                    {
                        ScpNativeAPI.Release(this.context);
                        this.context = IntPtr.Zero;

                        return (CompletionCode)(code);
                    }

                    this.state = ConnectionState.Connecting;

                    // indexes are also used as our client / context handle
                    instances[ScpClient.freeHandle] = this;
                    // Finds the next free slot. Example: from [null] with freeHandle 0, claiming
                    // gives [this]; IndexOf(null) is -1, so freeHandle becomes 1 and a null slot
                    // is appended, giving [this, null].
                    ScpClient.freeHandle = instances.IndexOf(null);
                    if (ScpClient.freeHandle < 0)
                    {
                        ScpClient.freeHandle = instances.Count;
                        instances.Add(null);
                    }

                    // Applies the cached hidden-files flag now that a context exists.
                    ScpNativeAPI.SetShowHidden(this.context, (byte)(this.isShowingHiddenFiles ? 1 : 0));
                }
            }

            // SUCCESS here means the native connect call did not fail. The Connected event follows
            // later, when CALLBACK_CONNECTED arrives.
            return CompletionCode.SUCCESS;
        }

        /// <summary>
        /// The source is registered with AddItem before the native Copy call that returns the
        /// transfer handle. Returns the transfer's tag id, or IntPtr.Zero when not connected or
        /// when native Copy returns no handle.
        /// </summary>
        public IntPtr Copy(string remotePath, string remoteDestinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
        {
            lock (this)
            {
                if (this.context != IntPtr.Zero)
                {
                    IntPtr utf8Source = IxdaZoHelper.NativeUtf8FromString(remotePath);
                    IntPtr transfer = ScpNativeAPI.AddItem(this.context, utf8Source, (byte)RemoteEndPoint.REMOTE);
                    // Each UTF-8 buffer is freed right after the native call that takes it.
                    IxdaZoHelper.FreeNativeUtf8(utf8Source);

                    IntPtr utfRemoteDestinationDirectoryPath = IxdaZoHelper.NativeUtf8FromString(remoteDestinationDirectoryPath);
                    IntPtr remoteTransfer = ScpNativeAPI.Copy(this.context, utfRemoteDestinationDirectoryPath, (byte)transferMode);
                    // The tag returned here is the id callers pass to Abort, PauseTransfer,
                    // PeekTransferProgress and GetCompletedTransfer.
                    IntPtr tagId = this.AddProgressTransfer(remoteTransfer);
                    IxdaZoHelper.FreeNativeUtf8(utfRemoteDestinationDirectoryPath);

                    return tagId;
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Same as the single-path overload, with one AddItem per path; an empty array registers
        /// nothing before the Copy call.
        /// </summary>
        public IntPtr Copy(string[] remotePaths, string remoteDestinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
        {
            lock (this)
            {
                if (this.context != IntPtr.Zero)
                {
                    foreach (string src in remotePaths)
                    {
                        IntPtr utfRmotePath = IxdaZoHelper.NativeUtf8FromString(src);
                        IntPtr transfer = ScpNativeAPI.AddItem(this.context, utfRmotePath, (byte)RemoteEndPoint.REMOTE);
                        IxdaZoHelper.FreeNativeUtf8(utfRmotePath);
                    }

                    IntPtr utfRemoteDestinationDirectoryPath = IxdaZoHelper.NativeUtf8FromString(remoteDestinationDirectoryPath);
                    IntPtr remoteTransfer = ScpNativeAPI.Copy(this.context, utfRemoteDestinationDirectoryPath, (byte)transferMode);
                    IntPtr tagId = this.AddProgressTransfer(remoteTransfer);
                    IxdaZoHelper.FreeNativeUtf8(utfRemoteDestinationDirectoryPath);

                    return tagId;
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Delete takes no destination: the native call works on the registered item.
        /// </summary>
        public IntPtr Delete(string remotePath)
        {
            lock (this)
            {
                if (this.context != IntPtr.Zero)
                {
                    IntPtr utfRmotePath = IxdaZoHelper.NativeUtf8FromString(remotePath);
                    IntPtr transfer = ScpNativeAPI.AddItem(this.context, utfRmotePath, (byte)RemoteEndPoint.REMOTE);
                    IxdaZoHelper.FreeNativeUtf8(utfRmotePath);

                    IntPtr remoteTransfer = ScpNativeAPI.Delete(this.context);
                    return this.AddProgressTransfer(remoteTransfer);
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Registers every path, then makes a single Delete call, so the whole batch shares one
        /// tag.
        /// </summary>
        public IntPtr Delete(string[] remotePaths)
        {
            lock (this)
            {
                if (this.context != IntPtr.Zero)
                {
                    foreach (string path in remotePaths)
                    {
                        IntPtr utfRmotePath = IxdaZoHelper.NativeUtf8FromString(path);
                        IntPtr transfer = ScpNativeAPI.AddItem(this.context, utfRmotePath, (byte)RemoteEndPoint.REMOTE);
                        IxdaZoHelper.FreeNativeUtf8(utfRmotePath);
                    }

                    IntPtr remoteTransfer = ScpNativeAPI.Delete(this.context);

                    return this.AddProgressTransfer(remoteTransfer);
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Only asks native code to disconnect; the context is released later, in OnDisconnected,
        /// and State reads Disconnecting until then.
        /// </summary>
        public void Disconnect()
        {
            lock (this)
            {
                this.state = ConnectionState.Disconnecting;
                if (this.context != IntPtr.Zero)
                {
                    ScpNativeAPI.Disconnect(this.context);
                }
            }
        }

        /// <summary>
        /// The path is registered as a REMOTE item and Get writes it into the local destination
        /// directory; the return value follows the same rules as Copy.
        /// </summary>
        public IntPtr Download(string remotePath, string destinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
        {
            lock (this)
            {
                if (this.context != IntPtr.Zero)
                {
                    IntPtr utfRemotePath = IxdaZoHelper.NativeUtf8FromString(remotePath);
                    ScpNativeAPI.AddItem(this.context, utfRemotePath, (byte)RemoteEndPoint.REMOTE);
                    IxdaZoHelper.FreeNativeUtf8(utfRemotePath);

                    IntPtr utfLocalDestinationDirectoryPath = IxdaZoHelper.NativeUtf8FromString(destinationDirectoryPath);
                    IntPtr localTransfer = ScpNativeAPI.Get(this.context, utfLocalDestinationDirectoryPath, (byte)transferMode);
                    IntPtr tagId = this.AddProgressTransfer(localTransfer);
                    IxdaZoHelper.FreeNativeUtf8(utfLocalDestinationDirectoryPath);

                    return tagId;
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// All remote paths become one Get transfer with one tag.
        /// </summary>
        public IntPtr Download(string[] remotePaths, string destinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
        {
            lock (this)
            {
                if (this.context != IntPtr.Zero)
                {
                    foreach (string path in remotePaths)
                    {
                        IntPtr utfRemotePath = IxdaZoHelper.NativeUtf8FromString(path);
                        IntPtr transfer = ScpNativeAPI.AddItem(this.context, utfRemotePath, (byte)RemoteEndPoint.REMOTE);
                        IxdaZoHelper.FreeNativeUtf8(utfRemotePath);
                    }

                    IntPtr utfLocalDestinationDirectoryPath = IxdaZoHelper.NativeUtf8FromString(destinationDirectoryPath);
                    IntPtr localTransfer = ScpNativeAPI.Get(this.context, utfLocalDestinationDirectoryPath, (byte)transferMode);
                    IntPtr tagId = this.AddProgressTransfer(localTransfer);
                    IxdaZoHelper.FreeNativeUtf8(utfLocalDestinationDirectoryPath);

                    return tagId;
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// The command runs as a tracked transfer, so its outcome is collected like a file
        /// transfer, through the completed results.
        /// </summary>
        public IntPtr Execute(string command)
        {
            lock (this)
            {
                if (this.context != IntPtr.Zero)
                {
                    IntPtr utf8Command = IxdaZoHelper.NativeUtf8FromString(command);
                    IntPtr transfer = ScpNativeAPI.Execute(this.context, utf8Command);
                    IntPtr tagId = this.AddProgressTransfer(transfer);
                    IxdaZoHelper.FreeNativeUtf8(utf8Command);
                    return tagId;
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Scans the pending results in order and removes only the first one whose Id matches.
        /// Returns null when the transfer has not completed yet or its result was already
        /// harvested.
        /// </summary>
        public IIxdaZoResult GetCompletedTransfer(IntPtr transferId)
        {
            lock (this)
            {
                int end = this.completedTransfers.Count;
                for (int i = 0; i < end; i++)
                {
                    ScpResult result = (ScpResult)this.completedTransfers[i];
                    if (result.Id == transferId)
                    {
                        this.completedTransfers.RemoveAt(i);

                        // once read, unpublish the id, so as not to reuse it
                        IntPtr transfer;
                        if (this.idTransferMap.TryGetValue(transferId, out transfer))
                        {
                            this.inProgressTransfers.Remove(transfer);

                            // only non-resumable transfer must be removed
                            if (!result.IsResumable)
                            {
                                this.idTransferMap.Remove(transferId);
                            }
                        }

                        return result;
                    }
                }                
            }

            return null;
        }

        /// <summary>
        /// Drains the pending results through CompletedTransfers and returns them typed as the
        /// interface.
        /// </summary>
        public IIxdaZoResult[] GetCompletedTransfers()
        {
            ScpResult[] results = this.CompletedTransfers;
            if (results != null)
            {
                return results.OfType<IIxdaZoResult>().ToArray();
            }
            else
            {
                return new IIxdaZoResult[0];
            }
        }

        /// <summary>
        /// The listing is a tracked transfer; its result shows up among the completed transfers
        /// under the returned tag.
        /// </summary>
        public IntPtr List(string path)
        {
            lock (this)
            {
                if (this.context != IntPtr.Zero)
                {
                    IntPtr utfPath = IxdaZoHelper.NativeUtf8FromString(path);
                    IntPtr transfer = ScpNativeAPI.QueryList(this.context, utfPath);
                    IntPtr tagId = this.AddProgressTransfer(transfer);
                    IxdaZoHelper.FreeNativeUtf8(utfPath);
                    return tagId;
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Registers the remote source, then native Move sends it to the remote destination
        /// directory.
        /// </summary>
        public IntPtr Move(string remotePath, string remoteDestinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
        {
            lock (this)
            {
                if (this.context != IntPtr.Zero)
                {
                    IntPtr utfRemotePath = IxdaZoHelper.NativeUtf8FromString(remotePath);
                    IntPtr transfer = ScpNativeAPI.AddItem(this.context, utfRemotePath, (byte)RemoteEndPoint.REMOTE);
                    IxdaZoHelper.FreeNativeUtf8(utfRemotePath);

                    IntPtr utfLocalDestinationDirectoryPath = IxdaZoHelper.NativeUtf8FromString(remoteDestinationDirectoryPath);
                    IntPtr localTransfer = ScpNativeAPI.Move(this.context, utfLocalDestinationDirectoryPath, (byte)transferMode);
                    IntPtr tagId = this.AddProgressTransfer(localTransfer);
                    IxdaZoHelper.FreeNativeUtf8(utfLocalDestinationDirectoryPath);

                    return tagId;
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Moves every path in one native Move call, so they share one tag.
        /// </summary>
        public IntPtr Move(string[] remotePaths, string remoteDestinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
        {
            lock (this)
            {
                if (this.context != IntPtr.Zero)
                {
                    foreach (string remotePath in remotePaths)
                    {
                        IntPtr utfRemotePath = IxdaZoHelper.NativeUtf8FromString(remotePath);
                        IntPtr transfer = ScpNativeAPI.AddItem(this.context, utfRemotePath, (byte)RemoteEndPoint.REMOTE);
                        IxdaZoHelper.FreeNativeUtf8(utfRemotePath);
                    }

                    IntPtr utfLocalDestinationDirectoryPath = IxdaZoHelper.NativeUtf8FromString(remoteDestinationDirectoryPath);
                    IntPtr localTransfer = ScpNativeAPI.Move(this.context, utfLocalDestinationDirectoryPath, (byte)transferMode);
                    IntPtr tagId = this.AddProgressTransfer(localTransfer);
                    IxdaZoHelper.FreeNativeUtf8(utfLocalDestinationDirectoryPath);

                    return tagId;
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Creates the directory as a tracked transfer and returns its tag, or IntPtr.Zero.
        /// </summary>
        public IntPtr NewDir(string path)
        {
            lock (this)
            {
                if (this.context != IntPtr.Zero)
                {
                    IntPtr utfPath = IxdaZoHelper.NativeUtf8FromString(path);
                    IntPtr transfer = ScpNativeAPI.NewDir(this.context, utfPath);
                    IntPtr tagId = this.AddProgressTransfer(transfer);
                    IxdaZoHelper.FreeNativeUtf8(utfPath);
                    return tagId;
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Has no effect when disconnected or when the tag is unknown.
        /// </summary>
        public void PauseTransfer(IntPtr transferId)
        {
            lock (this)
            {
                if (this.context != IntPtr.Zero)
                {
                    IntPtr idTransfer;
                    if (this.idTransferMap.TryGetValue(transferId, out idTransfer))
                    {
                        ScpNativeAPI.PauseTransfer(this.context, idTransfer);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the live TransferProgress object. The result is null when the tag is unknown, or
        /// when the result was harvested: a resumable result keeps its tag mapping but loses its
        /// progress entry.
        /// </summary>
        public ITransferProgress PeekTransferProgress(IntPtr transferId)
        {
            lock (this)
            {
                IntPtr idTransfer;
                if (this.idTransferMap.TryGetValue(transferId, out idTransfer))
                {
                    TransferProgress progress;
                    if (this.inProgressTransfers.TryGetValue(idTransfer, out progress))
                    {
                        return progress;
                    }
                }
            }

            return null;
        }

        // Rename a remote scp item.
        public IntPtr Rename(string path, string newName, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
        {
            // Both UTF-8 buffers are freed only after the tag has been read through
            // AddProgressTransfer.
            lock (this)
            {
                if (this.context != IntPtr.Zero)
                {
                    IntPtr utfPath = IxdaZoHelper.NativeUtf8FromString(path);
                    IntPtr utfNewName = IxdaZoHelper.NativeUtf8FromString(newName);

                    IntPtr transfer = ScpNativeAPI.Rename(this.context, utfPath, utfNewName, (byte)transferMode);
                    IntPtr tagId = this.AddProgressTransfer(transfer);
                    IxdaZoHelper.FreeNativeUtf8(utfPath);
                    IxdaZoHelper.FreeNativeUtf8(utfNewName);

                    return tagId;
                }
            }

            return IntPtr.Zero;
        }

        // Resume a paused scp transfer. overwritePaths specifies the paths (associated with the transfer) that needs to be overwritten
        public IntPtr Resume(IntPtr transferId, string[] overwritePaths)
        {
            lock (this)
            {
                if (this.context != IntPtr.Zero)
                {
                    IntPtr idTransfer;
                    if (this.idTransferMap.TryGetValue(transferId, out idTransfer))
                    {
                        // Works out one byte flag from the paused transfer's item type and passes
                        // it as the third AddItem argument for every path in overwritePaths.
                        byte overwrite = (byte)(ScpNativeAPI.GetTransferItemType(idTransfer) != 6 ? 1 : 0);
                        foreach (string overwritePath in overwritePaths)
                        {
                            IntPtr utfOverwritePath = IxdaZoHelper.NativeUtf8FromString(overwritePath);
                            ScpNativeAPI.AddItem(this.context, utfOverwritePath, overwrite);
                            IxdaZoHelper.FreeNativeUtf8(utfOverwritePath);
                        }
                        // Resume with 0 turns the registered paths into the transfer that
                        // continues. The new handle is tracked, and its tag is returned in place
                        // of the caller's id.
                        idTransfer = ScpNativeAPI.Resume(this.context, idTransfer, 0);
                        transferId = this.AddProgressTransfer(idTransfer);

                        return transferId;
                    }
                }
            }

            return IntPtr.Zero;
        }

        // Resume a paused scp transfer, and stipulate that conflicting file transfer are to be overwritten
        public IntPtr ResumeOverwriteAll(IntPtr transferId)
        {
            lock (this)
            {
                if (this.context != IntPtr.Zero)
                {
                    IntPtr idTransfer;
                    if (this.idTransferMap.TryGetValue(transferId, out idTransfer))
                    {
                        // Passing 1 to native Resume marks every conflict to be overwritten; no
                        // paths are registered first.
                        idTransfer = ScpNativeAPI.Resume(this.context, idTransfer, 1);
                        transferId = this.AddProgressTransfer(idTransfer);

                        return transferId;
                    }
                }
            }

            return IntPtr.Zero;
        }

        // Resume a paused scp transfer, and stipulate that conflicting file transfer are to be skipped
        public IntPtr ResumeSkipAll(IntPtr transferId)
        {
            lock (this)
            {
                IntPtr idTransfer;
                if (this.context != IntPtr.Zero && this.idTransferMap.TryGetValue(transferId, out idTransfer))
                {
                    // Passing 0 with no registered paths makes native Resume skip the conflicting
                    // items.
                    idTransfer = ScpNativeAPI.Resume(this.context, idTransfer, 0);
                    transferId = this.AddProgressTransfer(idTransfer);

                    return transferId;
                }
            }

            return IntPtr.Zero;
        }

        // Resume a previously paused scp transfer. When resuming, the transfer may pause again due to conflicting transfer.
        public void UnpauseTransfer(IntPtr transferId)
        {
            lock (this)
            {
                IntPtr idTransfer;
                if (this.context != IntPtr.Zero && this.idTransferMap.TryGetValue(transferId, out idTransfer))
                {
                    // The native return value is not used, and no new progress entry is created,
                    // unlike the Resume methods; the caller keeps using the original tag.
                    IntPtr resumeId = ScpNativeAPI.UnpauseTransfer(this.context, idTransfer);
                }
            }
        }

        /// <summary>
        /// The local path is registered as a LOCAL item and Put sends it to the remote directory.
        /// </summary>
        public IntPtr Upload(string path, string remoteDestinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
        {
            lock (this)
            {
                if (this.context != IntPtr.Zero)
                {
                    IntPtr utfPath = IxdaZoHelper.NativeUtf8FromString(path);
                    ScpNativeAPI.AddItem(this.context, utfPath, (byte)RemoteEndPoint.LOCAL);
                    IxdaZoHelper.FreeNativeUtf8(utfPath);

                    IntPtr utfRemoteDestinationDirectoryPath = IxdaZoHelper.NativeUtf8FromString(remoteDestinationDirectoryPath);
                    IntPtr remoteTransfer = ScpNativeAPI.Put(this.context, utfRemoteDestinationDirectoryPath, (byte)transferMode);
                    IntPtr tagId = this.AddProgressTransfer(remoteTransfer);
                    IxdaZoHelper.FreeNativeUtf8(utfRemoteDestinationDirectoryPath);

                    return tagId;
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Every local path is uploaded by one Put call under one tag.
        /// </summary>
        public IntPtr Upload(string[] paths, string remoteDestinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
        {
            lock (this)
            {
                if (this.context != IntPtr.Zero)
                {
                    foreach (string path in paths)
                    {
                        IntPtr utfPath = IxdaZoHelper.NativeUtf8FromString(path);
                        IntPtr transfer = ScpNativeAPI.AddItem(this.context, utfPath, (byte)RemoteEndPoint.LOCAL);
                        IxdaZoHelper.FreeNativeUtf8(utfPath);
                    }

                    IntPtr utfRemoteDestinationDirectoryPath = IxdaZoHelper.NativeUtf8FromString(remoteDestinationDirectoryPath);
                    IntPtr remoteTransfer = ScpNativeAPI.Put(this.context, utfRemoteDestinationDirectoryPath, (byte)transferMode);
                    IntPtr tagId = this.AddProgressTransfer(remoteTransfer);
                    IxdaZoHelper.FreeNativeUtf8(utfRemoteDestinationDirectoryPath);

                    return tagId;
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Called by native code for every context. It picks the client by handle and dispatches on
        /// the method id. It returns string pointers, values or response codes for the callbacks
        /// that need them, and 0 for everything else, including when a handler throws.
        /// </summary>
        private static Int64 OnCallbackFromNative(ushort handle, ushort method, Int64 p)
        {
            ScpClient instance = (ScpClient)instances[handle];

            lock (instances)
            {
                // The slot is read again under lock(instances), because Connect and OnDisconnected
                // change the table.
                instance = (ScpClient)instances[handle];
            }

            try
            {
                switch ((MethodId)method)
                {
                    case MethodId.CALLBACK_NEED_STRING:
                        // The string pointer is returned as an Int64. Release requests arrive as
                        // CALLBACK_RELEASE_STRING and are freed in OnReleaseString with
                        // FreeHGlobal.
                        return (Int64)instance.OnNeedString((ushort)p);

                    case MethodId.CALLBACK_RELEASE_STRING:
                        instance.OnReleaseString((IntPtr)p);
                        break;

                    case MethodId.CALLBACK_NEED_VALUE:
                        return instance.OnNeedValue((ushort)p);

                    case MethodId.CALLBACK_RESULT:
                        instance.DisconnectionReason = (CompletionCode)p;
                        break;

                    case MethodId.CALLBACK_DISCONNECTED:
                        instance.OnDisconnected();
                        break;

                    case MethodId.CALLBACK_LOG:
                        {
                            // p points to a native structure, which is copied into a managed
                            // struct before the handler runs.
                            CallbackArgsLog args = (CallbackArgsLog)Marshal.PtrToStructure((IntPtr)p, typeof(CallbackArgsLog));
                            instance.OnLog(args.Type, args.Text);
                        }
                        break;

                    case MethodId.CALLBACK_FILE_EXISTS:
                        return instance.OnFileExists((IntPtr)p);

                    case MethodId.CALLBACK_SSH_SERVER_AUTHENTICATION:
                        {
                            CallbackArgsSshServerAuthentication args = (CallbackArgsSshServerAuthentication)Marshal.PtrToStructure((IntPtr)p, typeof(CallbackArgsSshServerAuthentication));
                            return instance.OnSshServerAuthentication(args.Code, args.FingerPrint);
                        }

                    case MethodId.CALLBACK_SSL_CERTIFICATE_VERIFY:
                        {
                            CallbackArgsSslCertificateVerify args = (CallbackArgsSslCertificateVerify)Marshal.PtrToStructure((IntPtr)p, typeof(CallbackArgsSslCertificateVerify));
                            return instance.OnSslCertificateVerify(args.Reason, args.CertificateDer, (int)args.Size);
                        }

                    case MethodId.CALLBACK_CONNECTED:
                        instance.OnConnected();
                        break;

                    case MethodId.CALLBACK_TRANSFER_COMPLETED:
                        instance.OnTransferCompleted((IntPtr)p);
                        break;

                    case MethodId.CALLBACK_PROGRESS_2:
                        {
                            CallbackArgsProgress2 args = (CallbackArgsProgress2)Marshal.PtrToStructure((IntPtr)p, typeof(CallbackArgsProgress2));
                            instance.OnProgress(args.Transfer, args.Progress, args.Size, args.Index);
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                // The exception is stored instead of being rethrown, and the native caller
                // receives 0.
                instance.RecordCallbackException(e);
            }

            return 0;
        }

        /// <summary>
        /// Runs on a thread-pool thread with the context pointer passed as the work-item state.
        /// </summary>
        private static void ReleaseContext(object info)
        {
            ScpNativeAPI.Release((IntPtr)info);
        }

        /// <summary>
        /// Callers hold lock(this). A zero handle adds nothing and returns IntPtr.Zero; otherwise a
        /// fresh progress entry is stored and the transfer's native tag becomes the caller's id.
        /// </summary>
        private IntPtr AddProgressTransfer(IntPtr transfer)
        {
            if (transfer != IntPtr.Zero)
            {
                this.inProgressTransfers.Add(transfer, new TransferProgress());

                IntPtr tagId = ScpNativeAPI.GetTransferTag(transfer);

                try
                {
                    // Dictionary.Add throws ArgumentException for a tag that is already mapped;
                    // that is swallowed, so the earlier handle stays mapped to the tag.
                    this.idTransferMap.Add(tagId, transfer);
                }
                catch (ArgumentException)
                {
                }

                return tagId;
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Runs on the callback thread without a lock and raises Connected with null event args.
        /// </summary>
        private void OnConnected()
        {
            this.state = ConnectionState.Connected;
            if (this.Connected != null)
            {
                this.Connected(this, null);
            }
        }

        private void OnDisconnected()
        {
            lock (this)
            {
                // Free the context on the threadpool. We can't block the callback thread, because SCP/ native lib will
                // attempt to use the callback again, causing a deadlock
                // https://docs.microsoft.com/en-us/dotnet/standard/threading/the-managed-thread-pool
                ThreadPool.QueueUserWorkItem(ReleaseContext, this.context);
                // Zeroing the context makes later operation calls return IntPtr.Zero or do
                // nothing, instead of using a released pointer.
                this.context = IntPtr.Zero;
                this.state = ConnectionState.Disconnected;
            }

            // The event is raised outside lock(this), so handlers can call back into the client.
            if (this.Disconnected != null)
            {
                this.Disconnected(this, null);
            }

            lock (instances)
            {
                // Frees this client's slot and points freeHandle at the lowest free one. Example:
                // [A, this, null] becomes [A, null, null], and freeHandle becomes 1.
                int indx = instances.IndexOf(this);                
                ScpClient.instances[indx] = null;
                ScpClient.freeHandle = ScpClient.instances.IndexOf(null);
            }
        }

        /// <summary>
        /// The handler's FileExistsResponse goes back to native code as a ushort; with no handler
        /// the answer is RESPONSE_SKIP.
        /// </summary>
        private ushort OnFileExists(IntPtr utf8FileName)
        {
            if (this.FileExist != null)
            {
                string fn = IxdaZoHelper.StringFromNativeUtf8(utf8FileName);
                return (ushort)this.FileExist(this, fn);
            }

            return (ushort)FileExistsResponse.RESPONSE_SKIP;
        }

        /// <summary>
        /// The native UTF-8 text is converted only when a Log handler exists.
        /// </summary>
        private void OnLog(ushort logType, IntPtr utf8Text)
        {
            if (this.Log != null)
            {
                string message = IxdaZoHelper.StringFromNativeUtf8(utf8Text);
                this.Log(this, (LogType)logType, message);
            }
        }

        /// <summary>
        /// Answers native requests for connection strings as native UTF-8 pointers. A password that
        /// is not set is requested from the matching handler on every call, if one exists. Unknown
        /// ids return IntPtr.Zero.
        /// </summary>
        private IntPtr OnNeedString(ushort stringId)
        {
            StringId id = (StringId)stringId;
            switch (id)
            {
                case StringId.ID_STRING_USER:
                    return IxdaZoHelper.NativeUtf8FromString(this.User);
                case StringId.ID_STRING_HOST:
                    return IxdaZoHelper.NativeUtf8FromString(this.Host);
                case StringId.ID_STRING_PASSWORD:
                    if (this.Password == null && this.NeedPassword != null)
                    {
                        return this.NeedPassword(this).Get();
                    }

                    return this.Password.Get();
                case StringId.ID_STRING_PROXY_HOST:
                    return IxdaZoHelper.NativeUtf8FromString(this.ProxyHost);
                case StringId.ID_STRING_PROXY_USER:
                    return IxdaZoHelper.NativeUtf8FromString(this.ProxyUser);
                case StringId.ID_STRING_PROXY_PASSWORD:
                    if (this.ProxyPassword == null && this.NeedProxyPassword != null)
                    {
                        return this.NeedProxyPassword(this).Get();
                    }

                    return this.ProxyPassword.Get();

                case StringId.ID_STRING_SSH_KEY_TEXT:
                    return IxdaZoHelper.NativeUtf8FromString(this.SshKeyData);
                case StringId.ID_STRING_SSH_KEY_PATH:
                    return IxdaZoHelper.NativeUtf8FromString(this.SshKeyPath);
                case StringId.ID_STRING_SSH_KEY_PASSWORD:
                    if (this.SshKeyPassword == null && this.NeedKeyPassword != null)
                    {
                        return this.NeedKeyPassword(this).Get();
                    }

                    return this.SshKeyPassword.Get();

                case StringId.ID_STRING_SSH_KNOWNHOSTS_PATH:
                    return IxdaZoHelper.NativeUtf8FromString(IxdaZo.SshKnownHostsPath);

                case StringId.ID_STRING_SSL_CERTIFICATE_KNOWNHOSTS_PATH:
                    return IxdaZoHelper.NativeUtf8FromString(IxdaZo.SslCertificateKnownHostsPath);
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Supplies numeric settings: enums are sent as their int values, UseAgent as 1 or 0, and
        /// unknown ids as 0.
        /// </summary>
        private Int64 OnNeedValue(ushort valueId)
        {
            ValueId id = (ValueId)valueId;
            switch (id)
            {
                case ValueId.ID_VALUE_PORT:
                    return this.Port;
                case ValueId.ID_VALUE_PROXY_PORT:
                    return this.ProxyPort;
                case ValueId.ID_VALUE_PROXY_TYPE:
                    return (int)this.ProxyType;
                case ValueId.ID_VALUE_PROXY_RESOLVE_HINT:
                    return (int)this.ProxyResolveHint;
                case ValueId.ID_VALUE_VERBOSE_LEVEL:
                    return this.VerboseLevel;
                case ValueId.ID_VALUE_USE_AGENT:
                    return this.UseAgent ? 1 : 0;
            }

            return 0;
        }

        /// <summary>
        /// Updates the stored progress under the lock, then raises Progress outside it with the
        /// transfer's tag rather than its native handle. The ulong counts are cast to long for
        /// storage.
        /// </summary>
        private void OnProgress(IntPtr transfer, ulong progress, ulong size, ushort index)
        {
            lock (this)
            {
                TransferProgress progressInfo;
                if (this.inProgressTransfers.TryGetValue(transfer, out progressInfo))
                {
                    progressInfo.Progress = (long)progress;
                    progressInfo.Size = (long)size;
                }
            }

            if (this.Progress != null)
            {
                IntPtr tagId = ScpNativeAPI.GetTransferTag(transfer);
                this.Progress(this, tagId, progress, size);
            }
        }

        private void OnReleaseString(IntPtr str)
        {
            Marshal.FreeHGlobal(str);
        }

        /// <summary>
        /// Example: the first check raises the event; if the user answers anything but SSH_DENY,
        /// the fingerprint is kept. A later connection with the same fingerprint gets
        /// SSH_ACCEPT_ALWAYS without an event, and a different one gets SSH_DENY. With no stored
        /// fingerprint and no handler, the answer is SSH_DENY.
        /// </summary>
        private Int16 OnSshServerAuthentication(ushort code, IntPtr utf8FingerPrint)
        {
            lock (this)
            {
                string fingerPrint = IxdaZoHelper.StringFromNativeUtf8(utf8FingerPrint);
                if (this.sshFingerPrint != null)
                {
                    if (string.Compare(fingerPrint, this.sshFingerPrint) != 0)
                    {
                        return (int)SshServerAuthenticationResponse.SSH_DENY;
                    }

                    return (int)SshServerAuthenticationResponse.SSH_ACCEPT_ALWAYS;
                }
                else if (this.SshServerAuthentication != null)
                {
                    SshServerAuthenticationResponse response = this.SshServerAuthentication(this, (SshServerAuthenticationCode)code, fingerPrint);
                    if (response != SshServerAuthenticationResponse.SSH_DENY)
                    {
                        this.sshFingerPrint = fingerPrint;
                    }

                    return (short)response; // store it to the memory of first connection only
                }
            }

            return (int)SshServerAuthenticationResponse.SSH_DENY;
        }

        /// <summary>
        /// Copies certificateSize bytes of DER data into a managed array to build the certificate.
        /// It then checks the stored hash, or asks the handler; with neither, the answer is
        /// SSL_CERTIFICATE_DENY.
        /// </summary>
        private Int64 OnSslCertificateVerify(ushort reason, IntPtr certificateDer, int certificateSize)
        {
            lock (this)
            {
                byte[] buf = new byte[certificateSize];
                Marshal.Copy(certificateDer, buf, 0, certificateSize);
                X509Certificate cert = new X509Certificate(buf);

                if (this.sslCertificateHash != null)
                {
                    if (string.Compare(cert.GetCertHashString(), this.sslCertificateHash) == 0)
                    {
                        return (int)SslCertificateVerifyResponse.SSL_CERTIFICATE_ALWAYS;
                    }

                    return (int)SslCertificateVerifyResponse.SSL_CERTIFICATE_DENY;
                }
                else if (this.SslCertificateVerify != null)
                {
                    SslCertificateVerifyResponse response = this.SslCertificateVerify(this, (SslCertificateVerifyCode)reason, cert);
                    if (response == SslCertificateVerifyResponse.SSL_CERTIFICATE_ONE_TIME)
                    {
                        // store it to the memory of first connect only
                        this.sslCertificateHash = cert.GetCertHashString();
                    }

                    return (int)response;
                }
            }

            return (int)SslCertificateVerifyResponse.SSL_CERTIFICATE_DENY;
        }

        /// <summary>
        /// Queues a result for harvesting and fills in the final size and progress from native
        /// totals, so PeekTransferProgress shows the finished numbers. Completed is raised outside
        /// the lock with null event args.
        /// </summary>
        private void OnTransferCompleted(IntPtr transfer)
        {
            lock (this)
            {
                ScpResult result = new ScpResult(transfer);
                int index = this.completedTransfers.Add(result);

                TransferProgress progress;
                if (this.inProgressTransfers.TryGetValue(transfer, out progress))
                {
                    progress.Completed = true;
                    progress.Size = ScpNativeAPI.GetTransferSize(transfer);
                    progress.Progress = ScpNativeAPI.GetTransferProgress(transfer);
                }                
            }

            if (this.Completed != null)
            {
                this.Completed(this, null);
            }
        }

        // Save if there was a callback exception so that we can rethrow it to the user.
        private void RecordCallbackException(Exception e)
        {
            // Only the first exception is kept; later ones are ignored until this field is
            // cleared.
            if (this.callbackException == null)
            {
                this.callbackException = e;
            }
        }
    }
}
