/*
 * Wraps a native WebDAV engine in a managed client in which each connection owns a native context
 * pointer. Queued operations register paths on the context with AddItem, start a native transfer,
 * and hand the caller that transfer's tag as its id. The native side calls back through one static
 * delegate, passing a numeric slot handle. OnCallbackFromNative finds the instance in the static
 * instances list and dispatches to handlers that supply settings and credentials, record progress,
 * and queue completed results. Three pointer-keyed dictionaries map tag to native transfer, native
 * transfer to progress, and pinned buffer address to its GCHandle. The queuing methods and the
 * callbacks that touch these maps lock on the instance, while slot bookkeeping locks the static
 * list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Java.Interop;
using System.Threading;
using System.Security.Cryptography.X509Certificates;

namespace IxdaZo
{
    public class WebDavClient : IIxdaZoRemoteCopyClient
    {
        /// <summary>
        /// Starts with no native context and in the Disconnected state. Port 0 and a
        /// TransferBufferSize of 50000 are only handed to native code later: the buffer size
        /// through SetTransferBufferSize in Connect, and the port when the ID_VALUE_PORT callback
        /// asks for it.
        /// </summary>
        public WebDavClient() : base()
        {
            Port = 0;
            TransferBufferSize = 50000;
            // Writes the field directly and bypasses the clamping setter; 1 is inside the setter's
            // 1..100 range anyway.
            transferChannelCount = 1;
            completedTransfers = new ArrayList();
            bufferHandles = new Dictionary<IntPtr, GCHandle>();
            inProgressTransfers = new Dictionary<IntPtr, TransferProgress>();
            idTransferMap = new Dictionary<IntPtr, IntPtr>();
            state = ConnectionState.Disconnected;
        }

        /// <summary>
        /// These events are raised from inside the native callback dispatch. For the handlers that
        /// return a value (FileExist, the Need* handlers, SshServerAuthentication and
        /// SslCertificateVerify), that value decides what goes back to native code.
        /// </summary>
        public event EventHandler Completed;
        public event EventHandler Connected;
        public event EventHandler Disconnected;
        /// <summary>
        /// The handler's result is cast to UInt16 and returned to native code; with no handler
        /// attached, OnFileExists returns 0.
        /// </summary>
        public event FileExistsEventHandler FileExist;
        public event LogEventHandler Log;
        /// <summary>
        /// The Need* handlers are asked only when the matching property is null and nothing is
        /// cached yet. Their answer is cached until OnDisconnected clears it, so each connection
        /// asks at most once per secret.
        /// </summary>
        public event NeedSecretStringHandler NeedKeyPassword;
        public event NeedSecretStringHandler NeedPassword;
        public event NeedSecretStringHandler NeedProxyPassword;
        public event MultiProgressEventHandler Progress;
        /// <summary>
        /// Asked only until a fingerprint has been accepted; after that OnSshServerAuthentication
        /// answers by comparing against the stored fingerprint.
        /// </summary>
        public event SshServerAuthenticationHandler SshServerAuthentication;
        /// <summary>
        /// Asked only until a certificate hash has been stored, which happens only for
        /// SSL_CERTIFICATE_ONE_TIME responses.
        /// </summary>
        public event SslCertificateVerifyHandler SslCertificateVerify;

        /// <summary>
        /// Counts results queued by OnTransferCompleted that have not yet been drained through
        /// CompletedTransfers or GetCompletedTransfer.
        /// </summary>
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
        /// Reading this property drains the queue: it returns every queued result and removes them
        /// all, so a second read right after returns an empty array. For each result, the native
        /// transfer's progress entry is dropped. Its tag mapping is kept only when the result is
        /// resumable, so Resume can still find it. Example: with two results where only the second
        /// is resumable, both leave completedTransfers and inProgressTransfers, but only the second
        /// tag stays in idTransferMap.
        /// </summary>
        public WebDavResult[] CompletedTransfers
        {
            get
            {
                lock (this)
                {
                    var count = completedTransfers.Count;
                    var array = new WebDavResult[count];

                    for (var index = 0; index < count; index++)
                    {
                        var result = (WebDavResult)completedTransfers[index];
                        array[index] = result;

                        // result.Id is used as the same tag key that AddProgressTransfer stored,
                        // and the lookup yields the native transfer pointer that keys
                        // inProgressTransfers.
                        if (idTransferMap.TryGetValue(result.Id, out var transferId))
                        {
                            var ok = inProgressTransfers.Remove(transferId);
                        }

                        if (!result.IsResumable)
                        {
                            idTransferMap.Remove(result.Id);
                        }
                    }

                    // The range is removed after the loop so indices stay stable while iterating.
                    // Because the whole drain holds the lock, OnTransferCompleted cannot append in
                    // between and nothing is lost.
                    completedTransfers.RemoveRange(0, count);

                    return array;
                }
            }
        }

        /// <summary>
        /// Returns IntPtr.Zero before Connect and after OnDisconnected; InstanceFromContext
        /// compares against this value.
        /// </summary>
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
        /// Holds the last code delivered by the CALLBACK_RESULT callback; it is read without taking
        /// the instance lock.
        /// </summary>
        public CompletionCode DisconnectionReason
        {
            get
            {
                return completionCode;
            }
        }

        /// <summary>
        /// Asked from native code on every read, with no context argument, and converted from
        /// UTF-8.
        /// </summary>
        public string HomeDir
        {
            get
            {
                var path = IxdaZoHelper.StringFromNativeUtf8(WebDavNativeAPI.GetHomeDir());
                return path;
            }
        }

        /// <summary>
        /// These settings are not pushed at Connect. Native code pulls them through OnNeedString
        /// and OnNeedValue when it needs them, so a change takes effect for any later request.
        /// </summary>
        public string Host { get; set; }
        public bool IsCommandReplyLogEnabled { get; set; }
        /// <summary>
        /// Set to true only by the CALLBACK_PAUSE_GET_SUPPORTED callback; nothing shown resets it.
        /// </summary>
        public bool IsPauseDownloadSupported { get; private set; }
        /// <summary>
        /// When null, OnNeedString falls back to cachedPassword and then to the NeedPassword event.
        /// </summary>
        public SecretString Password { get; set; }
        public int Port { get; set; }
        public string ProxyHost { get; set; }
        public SecretString ProxyPassword { get; set; }
        public int ProxyPort { get; set; }
        public ProxyResolveHint ProxyResolveHint { get; set; }
        public ProxyType ProxyType { get; set; }
        public string ProxyUser { get; set; }
        public string ResourcePath { get; set; }
        /// <summary>
        /// Returned for ID_STRING_PROXY_SSH_KEY_TEXT, and SshKeyPath for
        /// ID_STRING_PROXY_SSH_KEY_PATH.
        /// </summary>
        public string SshKeyData { get; set; }
        public SecretString SshKeyPassword { get; set; }
        public string SshKeyPath { get; set; }

        /// <summary>
        /// Moves from Disconnected to Connecting in Connect and to Connected in OnConnected.
        /// Disconnect or AbortAll set Disconnecting, and OnDisconnected sets Disconnected again.
        /// While the state is Disconnecting, every queuing method returns IntPtr.Zero.
        /// </summary>
        public ConnectionState State
        {
            get
            {
                return state;
            }
        }

        /// <summary>
        /// Handed to native code once, in Connect, right after the context is created; changing it
        /// later does not reach an existing context through the shown code.
        /// </summary>
        public uint TransferBufferSize { get; set; }

        /// <summary>
        /// The setter clamps to 1..100: 0 or -5 becomes 1, 8 stays 8, and 250 becomes 100. The
        /// upper bound keeps the value safe for the byte cast in Connect. PauseTransfer acts only
        /// when this is exactly 1.
        /// </summary>
        public int TransferChannelCount
        {
            get
            {
                return transferChannelCount;
            }

            set
            {
                if (value > 1)
                {
                    if (value < 100)
                    {
                        transferChannelCount = (short)value;
                    }
                    else
                    {
                        transferChannelCount = 100;
                    }
                }
                else
                {
                    transferChannelCount = 1;
                }
            }
        }

        public bool UseAgent { get; set; }
        public string User { get; set; }
        public bool UseSsl { get; set; }
        /// <summary>
        /// Returned to native code for ID_VALUE_VERBOSE_LEVEL.
        /// </summary>
        public short VerboseLevel { get; set; }

        /// <summary>
        /// Finds the connected instance whose native context equals the given pointer, skipping
        /// free (null) slots, and returns null when none matches.
        /// </summary>
        public static WebDavClient InstanceFromContext(IntPtr context)
        {
            // Copying the list under the static lock and then releasing it before locking each
            // instance means this method never holds the instances lock while taking an instance
            // lock. Connect nests them in the opposite order.
            object[] snapshot;
            lock (instances)
            {
                snapshot = instances.ToArray();
            }

            {
                var count = snapshot.Length;

                for (var index = 0; index < count; index++)
                {
                    var instance = (WebDavClient)snapshot[index];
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
        /// The caller's tag is mapped to the native transfer first. Unknown tags, drained
        /// non-resumable ones, and calls made with no context are ignored without any error.
        /// </summary>
        public void Abort(IntPtr transferId)
        {
            lock (this)
            {
                if (idTransferMap.TryGetValue(transferId, out var retrievedTransferId))
                {
                    if (context != IntPtr.Zero)
                    {
                        WebDavNativeAPI.Abort(context, retrievedTransferId);
                    }
                }
            }
        }

        /// <summary>
        /// Sets Disconnecting before calling native code so the queuing methods refuse new work
        /// from this point, and passes IntPtr.Zero as the transfer argument.
        /// </summary>
        public void AbortAll()
        {
            lock (this)
            {
                state = ConnectionState.Disconnecting;

                if (context != IntPtr.Zero)
                {
                    WebDavNativeAPI.Abort(context, IntPtr.Zero);
                }
            }
        }

        /// <summary>
        /// Returns FAIL_ALREADY_CONNECTED while a context exists, and FAIL_OUT_OF_MEMORY when
        /// native context creation yields IntPtr.Zero. On a negative Connect result, the context is
        /// released and reset so Connect can be called again. Success means only that the attempt
        /// started; the Connected state arrives later through CALLBACK_CONNECTED.
        /// </summary>
        public CompletionCode Connect()
        {
            lock (this)
            {
                if (context != IntPtr.Zero)
                {
                    return CompletionCode.FAIL_ALREADY_CONNECTED;
                }

                // The static lock is held from CreateContext until the slot is filled, so a
                // concurrent Connect cannot be given the same freeHandle.
                lock (instances)
                {
                    // freeHandle becomes the handle that native code passes back in every
                    // callback, which OnCallbackFromNative uses as an index into instances.
                    context = WebDavNativeAPI.CreateContext((UInt16)freeHandle, callback, (byte)TransferChannelCount);

                    if (context == IntPtr.Zero)
                    {
                        return CompletionCode.FAIL_OUT_OF_MEMORY;
                    }

                    WebDavNativeAPI.SetTransferBufferSize(context, TransferBufferSize);

                    var ret = WebDavNativeAPI.Connect(context);

                    // A negative native result is returned to the caller cast directly to
                    // CompletionCode.
                    if (ret < 0)
                    {
                        WebDavNativeAPI.Release(context);
                        context = IntPtr.Zero;
                        return (CompletionCode)ret;
                    }

                    state = ConnectionState.Connecting;

                    // The instance takes its slot, then the next free slot is found, and the list
                    // grows when none remains. Example: with instances [A, null] and freeHandle 1,
                    // B is stored at slot 1, IndexOf(null) returns -1, freeHandle becomes 2, and
                    // the list becomes [A, B, null].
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
        /// AddItem registers the source path on the context, and the following Copy call takes no
        /// path list. Both steps therefore run under one lock hold so another thread's items cannot
        /// slip in between. Returns the new transfer's tag, or IntPtr.Zero when there is no
        /// context, the state is Disconnecting, or native Copy returned no transfer.
        /// </summary>
        public IntPtr Copy(string remotePath, string remoteDestinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
        {
            lock (this)
            {
                if (context != IntPtr.Zero)
                {
                    if (state != ConnectionState.Disconnecting)
                    {
                        var nativePaths = IxdaZoHelper.NativeUtf8FromString(remotePath);
                        var addResult = WebDavNativeAPI.AddItem(context, nativePaths, 1);
                        IxdaZoHelper.FreeNativeUtf8(nativePaths);

                        var nativeDestinationDirectoryPath = IxdaZoHelper.NativeUtf8FromString(remoteDestinationDirectoryPath);
                        var transfer = WebDavNativeAPI.Copy(context, nativeDestinationDirectoryPath, (byte)transferMode);
                        var transferId = AddProgressTransfer(transfer);
                        IxdaZoHelper.FreeNativeUtf8(nativeDestinationDirectoryPath);

                        return transferId;
                    }
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Every path is registered first, then a single native transfer covers them all and yields
        /// one tag. An empty array registers nothing but still starts the Copy, and a null array
        /// throws NullReferenceException in the foreach.
        /// </summary>
        public IntPtr Copy(string[] remotePaths, string remoteDestinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
        {
            lock (this)
            {
                if (context != IntPtr.Zero)
                {
                    if (state != ConnectionState.Disconnecting)
                    {
                        foreach (var remotePath in remotePaths)
                        {
                            var nativePaths = IxdaZoHelper.NativeUtf8FromString(remotePath);
                            var addResult = WebDavNativeAPI.AddItem(context, nativePaths, 1);
                            IxdaZoHelper.FreeNativeUtf8(nativePaths);
                        }

                        var nativeDestinationDirectoryPath = IxdaZoHelper.NativeUtf8FromString(remoteDestinationDirectoryPath);
                        var transfer = WebDavNativeAPI.Copy(context, nativeDestinationDirectoryPath, (byte)transferMode);
                        var transferId = AddProgressTransfer(transfer);
                        IxdaZoHelper.FreeNativeUtf8(nativeDestinationDirectoryPath);

                        return transferId;
                    }
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Follows the same register-then-start pattern as Copy but has no destination, so the
        /// native Delete call takes only the context.
        /// </summary>
        public IntPtr Delete(string remotePath)
        {
            lock (this)
            {
                if (context != IntPtr.Zero)
                {
                    if (state != ConnectionState.Disconnecting)
                    {
                        var nativePaths = IxdaZoHelper.NativeUtf8FromString(remotePath);
                        var addResult = WebDavNativeAPI.AddItem(context, nativePaths, 1);
                        IxdaZoHelper.FreeNativeUtf8(nativePaths);
                        var transfer = WebDavNativeAPI.Delete(context);
                        var transferId = AddProgressTransfer(transfer);

                        return transferId;
                    }
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Multi-path form: all paths are registered before one native Delete, giving a single tag
        /// for the whole batch.
        /// </summary>
        public IntPtr Delete(string[] remotePaths)
        {
            lock (this)
            {
                if ((context != IntPtr.Zero) && (state != ConnectionState.Disconnecting))
                {
                    foreach (var remotePath in remotePaths)
                    {
                        var nativePaths = IxdaZoHelper.NativeUtf8FromString(remotePath);
                        var addResult = WebDavNativeAPI.AddItem(context, nativePaths, 1);
                        IxdaZoHelper.FreeNativeUtf8(nativePaths);
                    }

                    var transfer = WebDavNativeAPI.Delete(context);
                    var transferId = AddProgressTransfer(transfer);

                    return transferId;
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Only marks Disconnecting and asks native code to disconnect. The context stays set until
        /// CALLBACK_DISCONNECTED reaches OnDisconnected, which releases it on the thread pool.
        /// </summary>
        public void Disconnect()
        {
            lock (this)
            {
                state = ConnectionState.Disconnecting;

                if (context != IntPtr.Zero)
                {
                    WebDavNativeAPI.Disconnect(context);
                }
            }
        }

        /// <summary>
        /// The caller's array is pinned so the garbage collector cannot move it while native code
        /// writes into it. The pin is recorded by address and freed in OnTransferCompleted when a
        /// completed result's Buffer equals that address. The same array cannot back two pending
        /// memory transfers at once, because the second bufferHandles.Add with the same address
        /// throws ArgumentException.
        /// </summary>
        public IntPtr Download(string remotePath, Byte[] data)
        {
            lock (this)
            {
                if ((context != IntPtr.Zero) && (state != ConnectionState.Disconnecting))
                {
                    var nativePaths = IxdaZoHelper.NativeUtf8FromString(remotePath);

                    var gcHandle = GCHandle.Alloc(data, GCHandleType.Pinned);
                    var addressHandle = Marshal.UnsafeAddrOfPinnedArrayElement(data, 0);
                    bufferHandles.Add(addressHandle, gcHandle);

                    // The array length is passed as the capacity native code may fill.
                    var transfer = WebDavNativeAPI.GetToMem(context, addressHandle, (UInt32)data.Length, nativePaths);
                    var transferId = AddProgressTransfer(transfer);

                    IxdaZoHelper.FreeNativeUtf8(nativePaths);

                    return transferId;
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Registers the remote path, then native Get receives the local destination directory and
        /// the transfer mode as a byte.
        /// </summary>
        public IntPtr Download(string remotePath, string destinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
        {
            lock (this)
            {
                if (context != IntPtr.Zero)
                {
                    if (state != ConnectionState.Disconnecting)
                    {
                        var nativePaths = IxdaZoHelper.NativeUtf8FromString(remotePath);
                        var addResult = WebDavNativeAPI.AddItem(context, nativePaths, 1);
                        IxdaZoHelper.FreeNativeUtf8(nativePaths);

                        var nativeDestinationDirectoryPath = IxdaZoHelper.NativeUtf8FromString(destinationDirectoryPath);
                        var transfer = WebDavNativeAPI.Get(context, nativeDestinationDirectoryPath, (byte)transferMode);
                        var transferId = AddProgressTransfer(transfer);
                        IxdaZoHelper.FreeNativeUtf8(nativeDestinationDirectoryPath);

                        return transferId;
                    }
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Batch form: every remote path is registered and one native Get downloads them all into
        /// the same directory under one tag.
        /// </summary>
        public IntPtr Download(string[] remotePaths, string destinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
        {
            lock (this)
            {
                if ((context != IntPtr.Zero) && (state != ConnectionState.Disconnecting))
                {
                    foreach (var remotePath in remotePaths)
                    {
                        var nativePaths = IxdaZoHelper.NativeUtf8FromString(remotePath);
                        var addResult = WebDavNativeAPI.AddItem(context, nativePaths, 1);
                        IxdaZoHelper.FreeNativeUtf8(nativePaths);
                    }

                    var nativeDestinationDirectoryPath = IxdaZoHelper.NativeUtf8FromString(destinationDirectoryPath);
                    var transfer = WebDavNativeAPI.Get(context, nativeDestinationDirectoryPath, (byte)transferMode);
                    var transferId = AddProgressTransfer(transfer);
                    IxdaZoHelper.FreeNativeUtf8(nativeDestinationDirectoryPath);

                    return transferId;
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Scans linearly for the result with this tag and removes only that one, pruning the maps
        /// the same way the CompletedTransfers getter does. Returns null when the transfer has not
        /// completed yet or its result was already drained.
        /// </summary>
        public IIxdaZoResult GetCompletedTransfer(IntPtr transferId)
        {
            lock (this)
            {
                var count = completedTransfers.Count;

                for (var i = 0; i < count; i++)
                {
                    var result = (WebDavResult)completedTransfers[i];

                    if (result.Id == transferId)
                    {
                        completedTransfers.RemoveAt(i);

                        // The progress entry is removed only if the tag is still mapped; a
                        // resumable result keeps its mapping for Resume.
                        if (idTransferMap.TryGetValue(transferId, out var retrievedTransferId))
                        {
                            inProgressTransfers.Remove(retrievedTransferId);

                            if (!result.IsResumable)
                            {
                                idTransferMap.Remove(transferId);
                            }
                        }

                        return result;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Goes through the draining CompletedTransfers getter, so calling this also removes every
        /// queued result.
        /// </summary>
        public IIxdaZoResult[] GetCompletedTransfers()
        {
            var results = CompletedTransfers;

            if (results != null)
            {
                return results.OfType<IIxdaZoResult>().ToArray();
            }

            return new IIxdaZoResult[0];
        }

        /// <summary>
        /// Starts a native request for the given path and returns its tag. The answer arrives later
        /// as a completed result, not as this method's return value.
        /// </summary>
        public IntPtr IsConnected(string path)
        {
            lock (this)
            {
                if (context != IntPtr.Zero)
                {
                    if (state != ConnectionState.Disconnecting)
                    {
                        var nativePath = IxdaZoHelper.NativeUtf8FromString(path);
                        var transfer = WebDavNativeAPI.IsConnected(context, nativePath);
                        var transferId = AddProgressTransfer(transfer);
                        IxdaZoHelper.FreeNativeUtf8(nativePath);

                        return transferId;
                    }
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// The listing is not returned here; it arrives as the completed result for the returned
        /// tag.
        /// </summary>
        public IntPtr List(string path)
        {
            lock (this)
            {
                if ((context != IntPtr.Zero) && (state != ConnectionState.Disconnecting))
                {
                    var nativePath = IxdaZoHelper.NativeUtf8FromString(path);
                    var transfer = WebDavNativeAPI.QueryList(context, nativePath);
                    var transferId = AddProgressTransfer(transfer);
                    IxdaZoHelper.FreeNativeUtf8(nativePath);

                    return transferId;
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Same register-then-start pattern as Copy. Here the destination string is freed before
        /// the transfer is registered, so the tag is computed in the return statement.
        /// </summary>
        public IntPtr Move(string remotePath, string remoteDestinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
        {
            lock (this)
            {
                if (context != IntPtr.Zero)
                {
                    if (state != ConnectionState.Disconnecting)
                    {
                        var nativePaths = IxdaZoHelper.NativeUtf8FromString(remotePath);
                        var addResult = WebDavNativeAPI.AddItem(context, nativePaths, 1);
                        IxdaZoHelper.FreeNativeUtf8(nativePaths);

                        var nativeDestinationDirectoryPath = IxdaZoHelper.NativeUtf8FromString(remoteDestinationDirectoryPath);
                        var transfer = WebDavNativeAPI.Move(context, nativeDestinationDirectoryPath, (byte)transferMode);
                        IxdaZoHelper.FreeNativeUtf8(nativeDestinationDirectoryPath);

                        return AddProgressTransfer(transfer);
                    }
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Batch form: every path is registered, then one native Move runs with one tag.
        /// </summary>
        public IntPtr Move(string[] remotePaths, string remoteDestinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
        {
            lock (this)
            {
                if (context != IntPtr.Zero)
                {
                    if (state != ConnectionState.Disconnecting)
                    {
                        foreach (var remotePath in remotePaths)
                        {
                            var nativePaths = IxdaZoHelper.NativeUtf8FromString(remotePath);
                            var addResult = WebDavNativeAPI.AddItem(context, nativePaths, 1);
                            IxdaZoHelper.FreeNativeUtf8(nativePaths);
                        }

                        var nativeDestinationDirectoryPath = IxdaZoHelper.NativeUtf8FromString(remoteDestinationDirectoryPath);
                        var transfer = WebDavNativeAPI.Move(context, nativeDestinationDirectoryPath, (byte)transferMode);
                        var transferId = AddProgressTransfer(transfer);
                        IxdaZoHelper.FreeNativeUtf8(nativeDestinationDirectoryPath);

                        return transferId;
                    }
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// No AddItem step: the directory path goes straight to native NewDir.
        /// </summary>
        public IntPtr NewDir(string path)
        {
            lock (this)
            {
                if (context != IntPtr.Zero)
                {
                    if (state != ConnectionState.Disconnecting)
                    {
                        var nativePath = IxdaZoHelper.NativeUtf8FromString(path);
                        var transfer = WebDavNativeAPI.NewDir(context, nativePath);
                        var transferId = AddProgressTransfer(transfer);
                        IxdaZoHelper.FreeNativeUtf8(nativePath);

                        return transferId;
                    }
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Does nothing unless exactly one transfer channel is configured; unknown tags are also
        /// ignored. It checks neither the state nor IsPauseDownloadSupported.
        /// </summary>
        public void PauseTransfer(IntPtr transferId)
        {
            lock (this)
            {
                if ((context != IntPtr.Zero) && (TransferChannelCount == 1))
                {
                    if (idTransferMap.TryGetValue(transferId, out var retrievedTransferId))
                    {
                        WebDavNativeAPI.PauseTransfer(context, retrievedTransferId);
                    }
                }
            }
        }

        /// <summary>
        /// Maps tag to native transfer to progress. The returned object is the live instance that
        /// later progress and completion callbacks keep updating. Returns null for unknown tags and
        /// once the result has been drained, because draining removes the progress entry.
        /// </summary>
        public ITransferProgress PeekTransferProgress(IntPtr transferId)
        {
            lock (this)
            {
                if (idTransferMap.TryGetValue(transferId, out var retrievedTransferId))
                {
                    if (inProgressTransfers.TryGetValue(retrievedTransferId, out TransferProgress progress))
                    {
                        return progress;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Both strings go directly to native Rename without AddItem, and both are freed after the
        /// transfer is registered.
        /// </summary>
        public IntPtr Rename(string path, string newName, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
        {
            lock (this)
            {
                if (context != IntPtr.Zero)
                {
                    if (state != ConnectionState.Disconnecting)
                    {
                        var nativePath = IxdaZoHelper.NativeUtf8FromString(path);
                        var nativeNewName = IxdaZoHelper.NativeUtf8FromString(newName);
                        var transfer = WebDavNativeAPI.Rename(context, nativePath, nativeNewName, (byte)transferMode);
                        var transferId = AddProgressTransfer(transfer);
                        IxdaZoHelper.FreeNativeUtf8(nativePath);
                        IxdaZoHelper.FreeNativeUtf8(nativeNewName);

                        return transferId;
                    }
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Works only for tags still in idTransferMap, which after draining means resumable
        /// results. The AddItem flag comes from the native item type: 1 when GetTransferItemType is
        /// not 6, otherwise 0. Each overwrite path is registered with that flag before Resume,
        /// which receives 0 as its last argument. The returned tag belongs to the new native
        /// transfer.
        /// </summary>
        public IntPtr Resume(IntPtr transferId, string[] overwritePaths)
        {
            lock (this)
            {
                if ((context != IntPtr.Zero) && (state != ConnectionState.Disconnecting))
                {
                    if (idTransferMap.TryGetValue(transferId, out var retrievedTransferId))
                    {
                        var type = (byte)(WebDavNativeAPI.GetTransferItemType(retrievedTransferId) != 6 ? 1 : 0);

                        foreach (var overwritePath in overwritePaths)
                        {
                            var nativePaths = IxdaZoHelper.NativeUtf8FromString(overwritePath);
                            var addResult = WebDavNativeAPI.AddItem(context, nativePaths, type);
                            IxdaZoHelper.FreeNativeUtf8(nativePaths);
                        }

                        var transfer = WebDavNativeAPI.Resume(context, retrievedTransferId, 0);

                        transferId = AddProgressTransfer(transfer);

                        return transferId;
                    }
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Differs from ResumeSkipAll only in the final argument to native Resume (1 here, 0
        /// there), and no paths are registered beforehand.
        /// </summary>
        public IntPtr ResumeOverwriteAll(IntPtr transferId)
        {
            lock (this)
            {
                if (context != IntPtr.Zero)
                {
                    if (state != ConnectionState.Disconnecting)
                    {
                        if (idTransferMap.TryGetValue(transferId, out var retrievedTransferId))
                        {
                            var transfer = WebDavNativeAPI.Resume(context, retrievedTransferId, 1);

                            transferId = AddProgressTransfer(transfer);

                            return transferId;
                        }
                    }
                }
            }

            return IntPtr.Zero;
        }

        public IntPtr ResumeSkipAll(IntPtr transferId)
        {
            lock (this)
            {
                if (context != IntPtr.Zero)
                {
                    if (state != ConnectionState.Disconnecting)
                    {
                        if (idTransferMap.TryGetValue(transferId, out var retrievedTransferId))
                        {
                            var transfer = WebDavNativeAPI.Resume(context, retrievedTransferId, 0);

                            transferId = AddProgressTransfer(transfer);

                            return transferId;
                        }
                    }
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Unlike PauseTransfer, this does not check the channel count, and it discards the native
        /// return value.
        /// </summary>
        public void UnpauseTransfer(IntPtr transferId)
        {
            lock (this)
            {
                if (context != IntPtr.Zero)
                {
                    if (idTransferMap.TryGetValue(transferId, out var retrievedTransferId))
                    {
                        var transfer = WebDavNativeAPI.UnpauseTransfer(context, retrievedTransferId);
                    }
                }
            }
        }

        /// <summary>
        /// Pins the source array the same way the memory Download does. The pin stays in place
        /// until OnTransferCompleted sees a result whose Buffer equals this address.
        /// </summary>
        public IntPtr Upload(Byte[] data, string remotePath)
        {
            lock (this)
            {
                if ((context != IntPtr.Zero) && (state != ConnectionState.Disconnecting))
                {
                    var nativePaths = IxdaZoHelper.NativeUtf8FromString(remotePath);

                    var gcHandle = GCHandle.Alloc(data, GCHandleType.Pinned);
                    var addressHandle = Marshal.UnsafeAddrOfPinnedArrayElement(data, 0);
                    bufferHandles.Add(addressHandle, gcHandle);

                    var transfer = WebDavNativeAPI.PutFromMem(context, nativePaths, addressHandle, (UInt32)data.Length);
                    var transferId = AddProgressTransfer(transfer);
                    IxdaZoHelper.FreeNativeUtf8(nativePaths);

                    return transferId;
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Local upload paths are registered with flag 0, while the remote-side operations use 1.
        /// Native Put then sends them to the remote directory.
        /// </summary>
        public IntPtr Upload(string path, string remoteDestinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
        {
            lock (this)
            {
                if (context != IntPtr.Zero)
                {
                    if (state != ConnectionState.Disconnecting)
                    {
                        var nativePaths = IxdaZoHelper.NativeUtf8FromString(path);
                        var addResult = WebDavNativeAPI.AddItem(context, nativePaths, 0);
                        IxdaZoHelper.FreeNativeUtf8(nativePaths);

                        var nativeDestinationDirectoryPath = IxdaZoHelper.NativeUtf8FromString(remoteDestinationDirectoryPath);
                        var transfer = WebDavNativeAPI.Put(context, nativeDestinationDirectoryPath, (byte)transferMode);
                        var transferId = AddProgressTransfer(transfer);
                        IxdaZoHelper.FreeNativeUtf8(nativeDestinationDirectoryPath);

                        return transferId;
                    }
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Batch form: every local path is registered with flag 0 before one native Put and one
        /// tag.
        /// </summary>
        public IntPtr Upload(string[] paths, string remoteDestinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
        {
            lock (this)
            {
                if (context != IntPtr.Zero)
                {
                    if (state != ConnectionState.Disconnecting)
                    {
                        foreach (var path in paths)
                        {
                            var nativePaths = IxdaZoHelper.NativeUtf8FromString(path);
                            var addResult = WebDavNativeAPI.AddItem(context, nativePaths, 0);
                            IxdaZoHelper.FreeNativeUtf8(nativePaths);
                        }

                        var nativeDestinationDirectoryPath = IxdaZoHelper.NativeUtf8FromString(remoteDestinationDirectoryPath);
                        var transfer = WebDavNativeAPI.Put(context, nativeDestinationDirectoryPath, (byte)transferMode);
                        var transferId = AddProgressTransfer(transfer);
                        IxdaZoHelper.FreeNativeUtf8(nativeDestinationDirectoryPath);

                        return transferId;
                    }
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Holds one per native transfer. Progress and Size are overwritten on each
        /// CALLBACK_PROGRESS_2 and set to the native final values on completion, and Completed
        /// becomes true only in OnTransferCompleted.
        /// </summary>
        public class TransferProgress : ITransferProgress
        {
            public TransferProgress() : base()
            {
            }

            public bool Completed { get; set; }
            public Int64 Progress { get; set; }
            public Int64 Size { get; set; }
        }

        /// <summary>
        /// handle is the slot index that Connect passed to CreateContext, and it selects the
        /// instance from the static list. Depending on method, p is a small id, a native pointer to
        /// an argument struct, or a result code. Handler exceptions are caught and the first one is
        /// kept in callbackException. Unknown method ids, and every path that sets no explicit
        /// value, return 0.
        /// </summary>
        private static Int64 OnCallbackFromNative(UInt16 handle, UInt16 method, Int64 p)
        {
            WebDavClient instance;

            lock (instances)
            {
                instance = (WebDavClient)instances[handle];
            }

            try
            {
                switch ((MethodId)method)
                {
                    // Strings handed out here come back through CALLBACK_RELEASE_STRING, where
                    // OnReleaseString frees them with Marshal.FreeHGlobal.
                    case MethodId.CALLBACK_NEED_STRING:
                        return (Int64)instance.OnNeedString((UInt16)p);

                    case MethodId.CALLBACK_RELEASE_STRING:
                        instance.OnReleaseString((IntPtr)p);
                        return 0;

                    case MethodId.CALLBACK_NEED_VALUE:
                        return instance.OnNeedValue((UInt16)p);

                    // Only stores the code, which DisconnectionReason exposes; no event is raised.
                    case MethodId.CALLBACK_RESULT:
                        instance.completionCode = (CompletionCode)p;
                        return 0;

                    case MethodId.CALLBACK_DISCONNECTED:
                        instance.OnDisconnected();
                        return 0;

                    case MethodId.CALLBACK_LOG:
                        {
                            // The argument struct is copied from the native pointer into a managed
                            // CallbackArgsLog before its fields are used.
                            var args = (CallbackArgsLog)Marshal.PtrToStructure((IntPtr)p, typeof(CallbackArgsLog));
                            instance.OnLog(args.Type, args.Text);
                        }

                        return 0;

                    case MethodId.CALLBACK_FILE_EXISTS:
                        return instance.OnFileExists((IntPtr)p);

                    case MethodId.CALLBACK_SSH_SERVER_AUTHENTICATION:
                        {
                            var args = (CallbackArgsSshServerAuthentication)Marshal.PtrToStructure((IntPtr)p, typeof(CallbackArgsSshServerAuthentication));
                            return instance.OnSshServerAuthentication(args.Code, args.FingerPrint);
                        }

                    // Validated by the helper alone; neither the instance nor its
                    // SslCertificateVerify event takes part.
                    case MethodId.CALLBACK_SSL_STACK_VERIFY:
                        return (Int64)IxdaZoHelper.ValidateSslStack((IntPtr)p);

                    case MethodId.CALLBACK_SSL_CERTIFICATE_VERIFY:
                        {
                            var args = (CallbackArgsSslCertificateVerify)Marshal.PtrToStructure((IntPtr)p, typeof(CallbackArgsSslCertificateVerify));
                            return instance.OnSslCertificateVerify(args.Reason, args.CertificateDer, (Int32)args.Size);
                        }

                    case MethodId.CALLBACK_CONNECTED:
                        instance.OnConnected();
                        return 0;

                    case MethodId.CALLBACK_TRANSFER_COMPLETED:
                        instance.OnTransferCompleted((IntPtr)p);
                        return 0;

                    // Progress reports include an Index field, which OnProgress receives but does
                    // not use in its body.
                    case MethodId.CALLBACK_PROGRESS_2:
                        {
                            var args = (CallbackArgsProgress2)Marshal.PtrToStructure((IntPtr)p, typeof(CallbackArgsProgress2));
                            instance.OnProgress(args.Transfer, args.Progress, args.Size, args.Index);
                        }

                        return 0;

                    case MethodId.CALLBACK_PAUSE_GET_SUPPORTED:
                        instance.IsPauseDownloadSupported = true;
                        return 0;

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
        /// OnDisconnected queues this on a thread-pool thread, so native Release runs outside the
        /// callback that reported the disconnect, using the context value captured before the field
        /// was zeroed.
        /// </summary>
        private static void ReleaseContext(Object info)
        {
            WebDavNativeAPI.Release((IntPtr)info);
        }

        /// <summary>
        /// Callers hold the instance lock. An IntPtr.Zero transfer creates no entries and returns
        /// IntPtr.Zero, which is how a native start failure reaches the caller. Otherwise a fresh
        /// progress record is keyed by the native pointer, and the tag is mapped back to that
        /// pointer.
        /// </summary>
        private IntPtr AddProgressTransfer(IntPtr transfer)
        {
            if (transfer != IntPtr.Zero)
            {
                inProgressTransfers.Add(transfer, new TransferProgress());

                var transferId = WebDavNativeAPI.GetTransferTag(transfer);

                // If the tag is already a key, Dictionary.Add throws ArgumentException. The empty
                // catch keeps the earlier mapping and the tag is still returned.
                try
                {
                    idTransferMap.Add(transferId, transfer);
                }
                catch (ArgumentException)
                { }

                return transferId;
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Runs without the instance lock; the event gets null event args.
        /// </summary>
        private void OnConnected()
        {
            state = ConnectionState.Connected;

            if (Connected != null)
            {
                Connected(this, null);
            }
        }

        /// <summary>
        /// The old context is queued for release before the field is zeroed, so the thread-pool job
        /// gets the real pointer. Cached secrets are cleared so a later connection asks the Need*
        /// handlers again. The event is raised outside the instance lock. The slot is then emptied
        /// and freeHandle reset to the lowest free slot. Example: with [A, B, null], B
        /// disconnecting gives [A, null, null] and freeHandle 1.
        /// </summary>
        private void OnDisconnected()
        {
            lock (this)
            {
                var releaser = ThreadPool.QueueUserWorkItem(ReleaseContext, context);
                context = IntPtr.Zero;
                state = ConnectionState.Disconnected;
                cachedPassword = null;
                cachedProxyPassword = null;
                cachedSshKeyPassword = null;
            }

            if (Disconnected != null)
            {
                Disconnected(this, null);
            }

            lock (instances)
            {
                var index = instances.IndexOf(this);
                instances[index] = null;
                freeHandle = instances.IndexOf(null);
            }
        }

        /// <summary>
        /// The file name is decoded only when a handler exists; otherwise 0 is returned without
        /// reading the pointer.
        /// </summary>
        private UInt16 OnFileExists(IntPtr utf8FileName)
        {
            if (FileExist != null)
            {
                var fileName = IxdaZoHelper.StringFromNativeUtf8(utf8FileName);
                return (UInt16)FileExist(this, fileName);
            }

            return 0;
        }

        /// <summary>
        /// The native log type is cast straight to LogType, and the text is decoded only when a
        /// handler is attached.
        /// </summary>
        private void OnLog(UInt16 logType, IntPtr utf8Text)
        {
            if (Log != null)
            {
                var text = IxdaZoHelper.StringFromNativeUtf8(utf8Text);
                Log(this, (LogType)logType, text);
            }
        }

        /// <summary>
        /// Maps each native string id to a property and returns a native UTF-8 pointer, or
        /// IntPtr.Zero for ids not listed. The pointer is freed later through
        /// CALLBACK_RELEASE_STRING.
        /// </summary>
        private IntPtr OnNeedString(UInt16 stringId)
        {
            var ident = (StringId)stringId;

            switch (ident)
            {
                case StringId.ID_STRING_USER: return IxdaZoHelper.NativeUtf8FromString(User);
                case StringId.ID_STRING_HOST: return IxdaZoHelper.NativeUtf8FromString(Host);

                case StringId.ID_STRING_PASSWORD:
                    {
                        // Order of lookup: the Password property, then the value cached from an
                        // earlier prompt, then the NeedPassword event. Only an event answer is
                        // written to the cache.
                        var password = (Password != null) ? Password : cachedPassword;

                        if ((password == null) && (NeedPassword != null))
                        {
                            password = NeedPassword(this);
                            cachedPassword = password;
                        }

                        return password.Get();
                    }

                case StringId.ID_STRING_PROXY_HOST: return IxdaZoHelper.NativeUtf8FromString(ProxyHost);
                case StringId.ID_STRING_PROXY_USER: return IxdaZoHelper.NativeUtf8FromString(ProxyUser);

                case StringId.ID_STRING_PROXY_PASSWORD:
                    {
                        // Same three-step lookup as the password, using ProxyPassword,
                        // cachedProxyPassword and NeedProxyPassword.
                        var proxyPassword = (ProxyPassword != null) ? ProxyPassword : cachedProxyPassword;

                        if ((proxyPassword == null) && (NeedProxyPassword != null))
                        {
                            proxyPassword = NeedProxyPassword(this);
                            cachedProxyPassword = proxyPassword;
                        }

                        return proxyPassword.Get();
                    }

                case StringId.ID_STRING_PROXY_SSH_KEY_TEXT: return IxdaZoHelper.NativeUtf8FromString(SshKeyData);
                case StringId.ID_STRING_PROXY_SSH_KEY_PATH: return IxdaZoHelper.NativeUtf8FromString(SshKeyPath);

                case StringId.ID_STRING_PROXY_SSH_KEY_PASSWORD:
                    {
                        // Same three-step lookup, using SshKeyPassword, cachedSshKeyPassword and
                        // NeedKeyPassword.
                        var sshKeyPassword = (SshKeyPassword != null) ? SshKeyPassword : cachedSshKeyPassword;

                        if ((sshKeyPassword == null) && (NeedKeyPassword != null))
                        {
                            sshKeyPassword = NeedKeyPassword(this);
                            cachedSshKeyPassword = sshKeyPassword;
                        }

                        return sshKeyPassword.Get();
                    }

                // The known-hosts paths are read from static members of IxdaZo, not from this
                // instance.
                case StringId.ID_STRING_SSH_KNOWNHOSTS_PATH: return IxdaZoHelper.NativeUtf8FromString(IxdaZo.SshKnownHostsPath);
                case StringId.ID_STRING_SSL_CERTIFICATE_KNOWNHOSTS_PATH: return IxdaZoHelper.NativeUtf8FromString(IxdaZo.SslCertificateKnownHostsPath);
                case StringId.ID_STRING_WEBDAV_RESOURCE_PATH: return IxdaZoHelper.NativeUtf8FromString(ResourcePath);

                default: break;
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Booleans are sent as 1 or 0, enums as their Int32 values, and unknown ids as 0.
        /// </summary>
        private Int64 OnNeedValue(UInt16 valueId)
        {
            var ident = (ValueId)valueId;

            switch (ident)
            {
                case ValueId.ID_VALUE_PORT: return Port;
                case ValueId.ID_VALUE_USE_SSL: return UseSsl ? 1 : 0;
                case ValueId.ID_VALUE_PROXY_PORT: return ProxyPort;
                case ValueId.ID_VALUE_PROXY_TYPE: return (Int32)ProxyType;
                case ValueId.ID_VALUE_PROXY_RESOLVE_HINT: return (Int32)ProxyResolveHint;
                case ValueId.ID_VALUE_VERBOSE_LEVEL: return VerboseLevel;

                // Inverted on purpose against the property: with logging enabled the native flag
                // is 0, and with logging disabled it is 1.
                case ValueId.ID_VALUE_NO_COMMAND_REPLY_LOG:
                    {
                        return IsCommandReplyLogEnabled ? 0 : 1;
                    }

                case ValueId.ID_VALUE_USE_AGENT:
                    {
                        sbyte i = UseAgent ? (sbyte)1 : (sbyte)0;
                        return i;
                    }

                default: break;
            }

            return 0;
        }

        /// <summary>
        /// The stored record is updated under the lock. The event is raised outside it, with the
        /// transfer's tag rather than its native pointer, so listeners see the same id the queuing
        /// methods returned. The record stores signed casts of the unsigned values, while the event
        /// receives the raw unsigned values.
        /// </summary>
        private void OnProgress(IntPtr transfer, UInt64 progress, UInt64 size, UInt16 index)
        {
            lock (this)
            {
                if (inProgressTransfers.TryGetValue(transfer, out TransferProgress inProgressTransfer))
                {
                    inProgressTransfer.Progress = (Int64)progress;
                    inProgressTransfer.Size = (Int64)size;
                }
            }

            if (Progress != null)
            {
                var transferId = WebDavNativeAPI.GetTransferTag(transfer);
                Progress(this, transferId, progress, size);
            }
        }

        /// <summary>
        /// Frees strings that OnNeedString handed to native code, once native code returns them.
        /// </summary>
        private void OnReleaseString(System.IntPtr str)
        {
            Marshal.FreeHGlobal(str);
        }

        /// <summary>
        /// Once any non-SSH_DENY answer has stored a fingerprint, later calls skip the event and
        /// compare instead. A different fingerprint returns 4 and the same one returns 5. With
        /// nothing stored and no handler attached, 4 is returned. Nothing shown clears
        /// sshFingerPrint on disconnect.
        /// </summary>
        private Int16 OnSshServerAuthentication(UInt16 code, IntPtr utf8FingerPrint)
        {
            lock (this)
            {
                var fingerPrint = IxdaZoHelper.StringFromNativeUtf8(utf8FingerPrint);

                // Prevents callback from being called if we've already validated the fingerprint
                if (sshFingerPrint != null)
                {
                    if (String.Compare(fingerPrint, sshFingerPrint) != 0)
                    {
                        // The fingerprints are not equal
                        return 4;
                    }
                    else
                    {
                        // The fingerprints are equal
                        return 5;
                    }
                }

                if (SshServerAuthentication != null)
                {
                    var response = SshServerAuthentication(this, (SshServerAuthenticationCode)code, fingerPrint);

                    if (response != SshServerAuthenticationResponse.SSH_DENY)
                    {
                        sshFingerPrint = fingerPrint;
                    }

                    return (Int16)response;
                }
            }

            return 4;
        }

        /// <summary>
        /// Copies certificateSize bytes of DER data from native memory and builds an
        /// X509Certificate. If a hash is stored from an earlier one-time answer, a match returns 5
        /// and a mismatch returns 4 without asking the event. With no handler attached, 4 is
        /// returned.
        /// </summary>
        private Int16 OnSslCertificateVerify(UInt16 reason, IntPtr certificateDer, Int32 certificateSize)
        {
            lock (this)
            {
                var certificateBytes = new byte[certificateSize];
                Marshal.Copy(certificateDer, certificateBytes, 0, certificateSize);
                var certificate = new X509Certificate(certificateBytes);

                // Prevents callback from being called if we've already validated the certificate
                if (sslCertificateHash != null)
                {
                    if (String.Compare(certificate.GetCertHashString(), sslCertificateHash) == 0)
                    {
                        return 5;
                    }
                    else
                    {
                        return 4;
                    }
                }

                if (SslCertificateVerify != null)
                {
                    var response = SslCertificateVerify(this, (SslCertificateVerifyCode)reason, certificate);

                    // Only SSL_CERTIFICATE_ONE_TIME stores the hash; other responses are passed
                    // through without being remembered.
                    if (response == SslCertificateVerifyResponse.SSL_CERTIFICATE_ONE_TIME)
                    {
                        sslCertificateHash = certificate.GetCertHashString();
                    }

                    return (Int16)response;
                }
            }

            return 4;
        }

        /// <summary>
        /// Queues a WebDavResult for later draining and marks the progress record complete with the
        /// native final size and progress. If the result's Buffer is a pinned array from a memory
        /// transfer, that pin is freed and forgotten. The Completed event is raised outside the
        /// lock with null args.
        /// </summary>
        private void OnTransferCompleted(IntPtr transfer)
        {
            lock (this)
            {
                var result = new WebDavResult(transfer);
                var count = completedTransfers.Add(result);

                if (inProgressTransfers.TryGetValue(transfer, out TransferProgress inProgressTransfer))
                {
                    inProgressTransfer.Completed = true;
                    inProgressTransfer.Size = WebDavNativeAPI.GetTransferSize(transfer);
                    inProgressTransfer.Progress = WebDavNativeAPI.GetTransferProgress(transfer);
                }

                // Results from non-memory transfers report IntPtr.Zero here, or an address not
                // found in bufferHandles, and they skip the unpinning.
                var addressHandle = result.Buffer;

                if (addressHandle != IntPtr.Zero)
                {
                    if (bufferHandles.TryGetValue(addressHandle, out GCHandle gcHandle))
                    {
                        gcHandle.Free();
                        var ok = bufferHandles.Remove(addressHandle);
                    }
                }
            }

            if (Completed != null)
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
            {
                callbackException = e;
            }
        }

        /// <summary>
        /// Held in a static field so the delegate stays reachable for the life of the process while
        /// native code keeps its function pointer.
        /// </summary>
        private static CallbackFromNative callback;
        /// <summary>
        /// Index of a null slot in instances; Connect uses it as the next native callback handle.
        /// </summary>
        private static int freeHandle;
        /// <summary>
        /// Slot list indexed by callback handle. A null entry marks a free slot, and an instance
        /// entry marks a connected client.
        /// </summary>
        private static ArrayList instances;
        /// <summary>
        /// Pinned-array address to its GCHandle, for memory uploads and downloads still in flight.
        /// </summary>
        private readonly Dictionary<IntPtr, GCHandle> bufferHandles;
        private readonly ArrayList completedTransfers;
        /// <summary>
        /// Keyed by native transfer pointer, unlike idTransferMap, which is keyed by the tag given
        /// to callers.
        /// </summary>
        private readonly Dictionary<IntPtr, TransferProgress> inProgressTransfers;
        private readonly Dictionary<IntPtr, IntPtr> idTransferMap;
        private SecretString cachedPassword;
        private SecretString cachedProxyPassword;
        private SecretString cachedSshKeyPassword;
        /// <summary>
        /// Receives the first exception thrown while handling a native callback for this instance.
        /// </summary>
        private Exception callbackException;
        private IntPtr context;
        private CompletionCode completionCode;
        /// <summary>
        /// Set after the first accepted SSH fingerprint; later host checks compare against it.
        /// </summary>
        private string sshFingerPrint;
        /// <summary>
        /// Certificate hash string stored after a one-time SSL acceptance.
        /// </summary>
        private string sslCertificateHash;
        private ConnectionState state;
        private Int16 transferChannelCount;

        /// <summary>
        /// Seeds the list with one null slot so the first Connect gets handle 0, and creates the
        /// single delegate that every context shares.
        /// </summary>
        static WebDavClient()
        {
            instances = new ArrayList();

            freeHandle = 0;
            instances.Add(null);

            callback = new CallbackFromNative(OnCallbackFromNative);
        }
    }
}
