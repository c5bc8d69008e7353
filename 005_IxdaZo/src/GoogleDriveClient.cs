/*
 * Wraps a native Google Drive transfer library in a managed client whose operations start
 * asynchronous transfers and return tags for tracking them. Connect creates a native context and
 * stores this instance in a static slot list; the slot index goes to native code as a handle. A
 * single static callback uses that handle to route native requests for settings, progress,
 * completion, logging and server verification back to the instance. Each operation first stages
 * its items in the context, then starts one native transfer, which AddProgressTransfer records
 * under the tag. Completions are queued until callers drain them, and because callbacks arrive on
 * background threads the shared maps and queue are guarded by lock(this) and the slot list by
 * lock(instances).
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Threading;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Generic;
using System.Linq;

namespace IxdaZo
{
    public class GoogleDriveClient : IBaseIxdaZoClient
    {
        #region Object Lifetime

        /// <summary>
        /// Keeps pinned GC handles for caller byte arrays handed to native memory transfers, keyed
        /// by the pinned address, so OnTransferCompleted can unpin a buffer whose completed result
        /// reports that address.
        /// </summary>
        private readonly Dictionary<IntPtr, GCHandle> bufferHandles;
        /// <summary>
        /// Holds GoogleDriveResult objects in completion order until CompletedTransfers or
        /// GetCompletedTransfer removes them.
        /// </summary>
        private readonly ArrayList completedTransfers;
        /// <summary>
        /// Maps each native transfer pointer to its live progress record; entries are added by
        /// AddProgressTransfer and removed only when the completed result is collected.
        /// </summary>
        private readonly Dictionary<IntPtr, TransferProgress> inProgressTransfers;
        /// <summary>
        /// Maps the tag returned to callers onto the native transfer pointer; entries for resumable
        /// results survive collection so Resume can still find them.
        /// </summary>
        private readonly Dictionary<IntPtr, IntPtr> idTransferMap;

        // Raised when a transfer completes while no other completed transfer is pending
        public event EventHandler Completed;

        /// <summary>
        /// Raised from the native callback thread once the native connection reports success, after
        /// State has become Connected.
        /// </summary>
        public event EventHandler Connected;

        /// <summary>
        /// Raised after the context has been cleared and queued for release, and before this
        /// instance gives up its slot in the static list.
        /// </summary>
        public event EventHandler Disconnected;

        /// <summary>
        /// The handler's return value is cast to ushort and handed back to native code as the
        /// answer for a conflicting file; with no handler the answer is 0.
        /// </summary>
        public event FileExistsEventHandler FileExist;

        /// <summary>
        /// Receives native log text decoded from UTF-8, with the native log type cast to LogType.
        /// </summary>
        public event LogEventHandler Log;

        /// <summary>
        /// Asked for a password only when the matching property is null and no earlier answer is
        /// cached; the answer stays cached until disconnection.
        /// </summary>
        public event NeedSecretStringHandler NeedKeyPassword;
        public event NeedSecretStringHandler NeedProxyPassword;
        /// <summary>
        /// Reports the tag, bytes done and total size of a running transfer on the native callback
        /// thread.
        /// </summary>
        public event MultiProgressEventHandler Progress;
        /// <summary>
        /// Consulted only while no fingerprint has been cached for this instance; see
        /// OnSshServerAuthentication.
        /// </summary>
        public event SshServerAuthenticationHandler SshServerAuthentication;
        /// <summary>
        /// Consulted only while no certificate hash has been cached for this instance; see
        /// OnSslCertificateVerify.
        /// </summary>
        public event SslCertificateVerifyHandler SslCertificateVerify;

        /// <summary>
        /// The Auth_ values are read when native code asks for them through OnNeedString, so their
        /// values at the time of each request are what native code receives.
        /// </summary>
        public string Auth_AuthCode { get; set; }
        public string Auth_ClientId { get; set; }
        public string Auth_ClientSecret { get; set; }
        public string Auth_CodeVerifier { get; set; }
        public string Auth_RedirectUri { get; set; }

        /// <summary>
        /// Sent to native code on request; GetRefreshToken reads back the token the live context
        /// holds.
        /// </summary>
        public string Auth_RefreshToken { get; set; }

        /// <summary>
        /// Counts results waiting to be collected; it does not remove them.
        /// </summary>
        public int CompletedTransferCount
        {
            get
            {
                // Taken because OnTransferCompleted appends to the list from a background thread.
                lock (this)
                {
                    return completedTransfers.Count;
                }
            }
        }

        /// <summary>
        /// Drains every queued result in one step, so a second read returns only results that
        /// completed in between.
        /// </summary>
        public GoogleDriveResult[] CompletedTransfers
        {
            get
            {
                // Held for the whole drain so no completion is appended between copying the
                // results and removing them from the queue.
                lock (this)
                {
                    int count = completedTransfers.Count;
                    GoogleDriveResult[] ret = new GoogleDriveResult[count];

                    for (int index = 0; index < count; index++)
                    {
                        GoogleDriveResult result = (GoogleDriveResult)completedTransfers[index];

                        ret[index] = result;

                        // A collected transfer stops being in progress, so its progress record is
                        // dropped here even when its tag stays mapped.
                        if (idTransferMap.TryGetValue(result.Id, out IntPtr transfer))
                        {
                            inProgressTransfers.Remove(transfer);
                        }

                        // Resumable results keep their tag mapping so Resume, ResumeOverwriteAll
                        // and ResumeSkipAll can still translate the tag into the native transfer.
                        // For example, with results A (resumable) and B (not) queued, both are
                        // returned, both progress records are removed, and only A's tag remains
                        // usable.
                        if (!result.IsResumable)
                        {
                            idTransferMap.Remove(result.Id);
                        }
                    }

                    // Removes exactly the copied count from the front, which is everything queued
                    // because the lock blocks concurrent appends.
                    completedTransfers.RemoveRange(0, count);

                    return ret;
                }
            }
        }

        // Returns connection context.  Caller must ensure complete thread saftey. Context value is changed/cleared on background threads.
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

        // Current number of background transfers.
        public int CurrentTransfers
        {
            // Counts progress records, which stay until their results are collected, so transfers
            // that finished but were not yet drained are still counted.
            get
            {
                lock (this)
                {
                    return inProgressTransfers.Count;
                }
            }
        }

        /*
         * Last disconnection reason.
         */
        public CompletionCode DisconnectionReason { get { return result; } }

        /// <summary>
        /// Always returns an empty string.
        /// </summary>
        public string HomeDir
        {
            get
            {
                return "";
            }
        }

        /// <summary>
        /// Only for Android - True if App Folder not visible to user, False if App Folder is visible to user.
        /// </summary>
        public bool IsAndroidConflictDetectionMode { get; set; }

        /// <summary>
        /// Passed to native code only when Connect creates the context; ChangeIncludeTeamDrivesTo
        /// changes the setting on a live context.
        /// </summary>
        public bool IsIncludeTeamDrives { get; set; }

        /*
         * If set, enables logging all platform commands to native code.
         */

        public bool IsCommandReplyLogEnabled { get; set; }

        /*
         * Host name or ip address.
         */

        public string Host { get; set; }

        /*
         * Proxy host name or ip address.
         */

        public string ProxyHost { get; set; }

        /*
         * Proxy password.
         */

        public SecretString ProxyPassword { get; set; }

        /*
         * Proxy port.
         */

        public int ProxyPort { get; set; }

        /*
         * Proxy resolve hint.
         */

        public ProxyResolveHint ProxyResolveHint { get; set; }

        /// <summary>
        /// Sent to native code as an int through OnNeedValue.
        /// </summary>
        public ProxyType ProxyType { get; set; }

        /*
         * Proxy user.
         */

        public string ProxyUser { get; set; }

        /*
         * SSH private key data as text.
         */

        public string SshKeyData { get; set; }

        /*
         * SSH private key password used in conjunction with SSH private key.
         */

        public SecretString SshKeyPassword { get; set; }

        /*
         * SSH private key path.
         */

        public string SshKeyPath { get; set; }

        // Returns current connection state.
        public ConnectionState State
        {
            // Read without the lock; Connect, Disconnect, AbortAll and the callbacks change it
            // from different threads.
            get
            {
                return state;
            }
        }

        /*
         * Transfer channel count.  Defaults to 5 channels.  Maximum number of allowed parallel transfers.
         */

        public int TransferChannelCount
        {
            get
            {
                return transferChannelCount;
            }

            // Clamps to 1..100: for example 0 or -3 gives 1, 50 stays 50, and 250 gives 100.
            set
            {
                if (value <= 1)
                {
                    transferChannelCount = 1;
                }
                else if (value < 100)
                {
                    transferChannelCount = (short)value;
                }
                else
                {
                    transferChannelCount = 100;
                }
            }
        }

        /*
         * SSH agent use on non-Windows platforms.
         */

        public bool UseAgent { get; set; }

        /*
         * User name
         */

        public string User { get; set; }

        /*
         * Verbose level.
         */

        public short VerboseLevel { get; set; }

        // Returns connection if valid, null if invalid
        public static GoogleDriveClient InstanceFromContext(IntPtr context)
        {
            // Slots are copied first so no per-instance lock is taken while holding the list lock,
            // since Connect takes the instance lock before the list lock and the opposite order
            // could deadlock.
            object[] snapshot;
            lock (instances)
            {
                snapshot = instances.ToArray();
            }

            {
                int length = snapshot.Length;
                for (int index = 0; index < length; index++)
                {
                    GoogleDriveClient item = (GoogleDriveClient)snapshot[index];

                    // Free slots hold null and are skipped.
                    if (item == null)
                    {
                        continue;
                    }

                    lock (item)
                    {
                        // Compared under the instance lock because Connect and OnDisconnected
                        // change context on other threads.
                        if (item.context == context)
                        {
                            return item;
                        }
                    }
                }
            }

            // Returned when no registered instance holds this context, including IntPtr.Zero after
            // disconnection.
            return null;
        }

        #endregion Object Lifetime

        #region Methods

        /// <summary>
        /// Aborts transfer with transferId
        /// </summary>
        /// <param name="transferId">Transfer to abort.</param>
        public void Abort(IntPtr transferId)
        {
            // The argument is the tag given out by an operation; only tags still in idTransferMap
            // can be aborted.
            lock (this)
            {
                if (idTransferMap.TryGetValue(transferId, out IntPtr nativeTransfer))
                {
                    if (context != IntPtr.Zero)
                    {
                        GoogleDriveNativeAPI.Abort(context, nativeTransfer);
                    }
                }
            }
        }

        // Aborts all transfers immediately.

        public void AbortAll()
        {
            // Setting Disconnecting first makes every operation that checks state refuse new
            // transfers, even when no context exists.
            lock (this)
            {
                state = ConnectionState.Disconnecting;

                if (context != IntPtr.Zero)
                {
                    // Passes IntPtr.Zero as the transfer to abort all transfers of the context in
                    // one native call.
                    GoogleDriveNativeAPI.Abort(context, IntPtr.Zero);
                }
            }
        }

        /// <summary>
        /// Returns false without calling native code when not connected, so IsIncludeTeamDrives is
        /// the only place the choice is kept until Connect.
        /// </summary>
        public bool ChangeIncludeTeamDrivesTo(bool includeTeamDrives)
        {
            lock (this)
            {
                if (context != IntPtr.Zero)
                {
                    GoogleDriveNativeAPI.ChangeIncludeTeamDrivesTo(context, includeTeamDrives);
                    return true;
                }
            }

            return false;
        }

        /*
         * Connects using configured settings.  Left asynchronous.  Caller must pump platform specific message queue
         * next callbacks on matter thread.
         *
         * Returns negative values for internal library errors.
         * Returns 0 for immediate success.
         */

        public CompletionCode Connect()
        {
            // Context is the only guard here: Connect is refused while a context exists, even when
            // the state is Disconnecting.
            lock (this)
            {
                if (context != IntPtr.Zero)
                {
                    return CompletionCode.FAIL_ALREADY_CONNECTED;
                }

                // The list lock is held from context creation until the slot is taken, so no other
                // Connect can claim the same freeHandle.
                lock (instances)
                {
                    // The free slot index doubles as the handle native code passes back to
                    // OnCallbackFromNative to find this instance.
                    context = GoogleDriveNativeAPI.CreateContext((ushort)freeHandle, callback, IsAndroidConflictDetectionMode, IsIncludeTeamDrives);

                    if (context == IntPtr.Zero)
                    {
                        return CompletionCode.FAIL_OUT_OF_MEMORY;
                    }

                    short internalResult = GoogleDriveNativeAPI.Connect(context);

                    // Negative native results are library errors; the new context is released at
                    // once and the error is returned cast to CompletionCode.
                    if (internalResult < 0)
                    {
                        GoogleDriveNativeAPI.Release(context);
                        context = IntPtr.Zero;
                        return (CompletionCode)internalResult;
                    }

                    state = ConnectionState.Connecting;

                    // Takes the slot, then searches for the next free one, growing the list when
                    // none is left. Worked example: slots [null] with freeHandle 0 become [this],
                    // IndexOf(null) gives -1, so freeHandle becomes 1 and a null slot is appended,
                    // giving [this, null].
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
        /// Copies itemId to newParentId with optional transferMode detect conflicts
        /// </summary>
        /// <param name="itemid">Google drive item file or folder id to copy.</param>
        /// <param name="itemName">Google drive file or folder name.</param>
        /// <param name="newParentId">Google drive parent path to copy to.</param>
        public IntPtr Copy(string itemId, string itemName, string newParentId, TransferMode transferMode = TransferMode.TRANSFER_MODE_DETECT_CONFLICTS)
        {
            // Every operation below holds the instance lock while staging items and starting the
            // transfer, so staged items from two threads cannot mix in one native transfer.
            lock (this)
            {
                if (context != IntPtr.Zero && state != ConnectionState.Disconnecting)
                {
                    // The id and name are staged in the context and freed right after AddItem; the
                    // following Copy call uses the staged items plus the destination.
                    IntPtr utf8ItemId = IxdaZoHelper.NativeUtf8FromString(itemId);
                    IntPtr utf8ItemName = IxdaZoHelper.NativeUtf8FromString(itemName);
                    _ = GoogleDriveNativeAPI.AddItem(context, utf8ItemId, utf8ItemName);
                    IxdaZoHelper.FreeNativeUtf8(utf8ItemName);
                    IxdaZoHelper.FreeNativeUtf8(utf8ItemId);
                    IntPtr destinationPath = IxdaZoHelper.NativeUtf8FromString(newParentId);

                    // The destination string is freed only after the tag is read, while the
                    // transfer has already been registered with AddProgressTransfer.
                    IntPtr transfer = GoogleDriveNativeAPI.Copy(context, destinationPath, (byte)transferMode);
                    IntPtr tag = AddProgressTransfer(transfer);
                    IxdaZoHelper.FreeNativeUtf8(destinationPath);
                    return tag;
                }
            }

            // Returned when not connected or while disconnecting; AddProgressTransfer also yields
            // IntPtr.Zero when native code returns no transfer.
            return IntPtr.Zero;
        }

        /// <summary>
        /// Copies itemsIds to newParentId with optional transferMode detect conflicts
        /// </summary>
        /// <param name="itemsIds">Google drive items file or folder id to copy.</param>
        /// <param name="itemNames">Google drive file or folder names.</param>
        /// <param name="newParentId">Google drive parent path to copy to.</param>
        public IntPtr Copy(string[] itemIds, string[] itemNames, string newParentId, TransferMode transferMode = TransferMode.TRANSFER_MODE_DETECT_CONFLICTS)
        {
            lock (this)
            {
                if (context != IntPtr.Zero && state != ConnectionState.Disconnecting)
                {
                    // itemNames is read in step with itemIds by this counter, so it needs at least
                    // as many entries; a shorter array throws IndexOutOfRangeException inside the
                    // lock.
                    var count = 0;
                    foreach (var itemId in itemIds)
                    {
                        IntPtr utf8ItemId = IxdaZoHelper.NativeUtf8FromString(itemId);
                        IntPtr utf8ItemName = IxdaZoHelper.NativeUtf8FromString(itemNames[count]);
                        _ = GoogleDriveNativeAPI.AddItem(context, utf8ItemId, utf8ItemName);
                        IxdaZoHelper.FreeNativeUtf8(utf8ItemId);
                        IxdaZoHelper.FreeNativeUtf8(utf8ItemName);
                        count++;
                    }
                    IntPtr destinationPath = IxdaZoHelper.NativeUtf8FromString(newParentId);
                    IntPtr transfer = GoogleDriveNativeAPI.Copy(context, destinationPath, (byte)transferMode);
                    IntPtr tag = AddProgressTransfer(transfer);
                    IxdaZoHelper.FreeNativeUtf8(destinationPath);
                    return tag;
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Deletes itemId
        /// </summary>
        /// <param name="itemid">Google drive item file or folder id to delete.</param>
        /// <param name="itemName">Google drive file or folder name.</param>
        public IntPtr Delete(string itemId, string itemName)
        {
            lock (this)
            {
                if (context != IntPtr.Zero && state != ConnectionState.Disconnecting)
                {
                    IntPtr utf8ItemId = IxdaZoHelper.NativeUtf8FromString(itemId);
                    IntPtr utf8ItemName = IxdaZoHelper.NativeUtf8FromString(itemName);
                    _ = GoogleDriveNativeAPI.AddItem(context, utf8ItemId, utf8ItemName);
                    IxdaZoHelper.FreeNativeUtf8(utf8ItemName);
                    IxdaZoHelper.FreeNativeUtf8(utf8ItemId);
                    // Deletion takes no destination; it acts on the items staged just before.
                    IntPtr transfer = GoogleDriveNativeAPI.Delete(context);
                    return AddProgressTransfer(transfer);
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Deletes itemIds
        /// </summary>
        /// <param name="itemsIds">Google drive items file or folder id to delete.</param>
        /// <param name="itemNames">Google drive file or folder names.</param>
        public IntPtr Delete(string[] itemIds, string[] itemNames)
        {
            lock (this)
            {
                if (context != IntPtr.Zero && state != ConnectionState.Disconnecting)
                {
                    // Each id is paired with the name at the same position before the single
                    // Delete call acts on all of them.
                    var count = 0;
                    foreach (var itemId in itemIds)
                    {
                        IntPtr utf8ItemId = IxdaZoHelper.NativeUtf8FromString(itemId);
                        IntPtr utf8ItemName = IxdaZoHelper.NativeUtf8FromString(itemNames[count]);
                        _ = GoogleDriveNativeAPI.AddItem(context, utf8ItemId, utf8ItemName);
                        IxdaZoHelper.FreeNativeUtf8(utf8ItemName);
                        IxdaZoHelper.FreeNativeUtf8(utf8ItemId);
                        count++;
                    }
                    IntPtr transfer = GoogleDriveNativeAPI.Delete(context);
                    return AddProgressTransfer(transfer);
                }
            }

            return IntPtr.Zero;
        }

        /*
         * Disconnects.  Callers must use the OnDisconnected callback to know when the object is released.
         */

        public void Disconnect()
        {
            lock (this)
            {
                // State changes first so new operations are refused at once; the context stays
                // until native code reports disconnection and OnDisconnected clears it.
                state = ConnectionState.Disconnecting;
                if (context != IntPtr.Zero)
                {
                    GoogleDriveNativeAPI.Disconnect(context);
                }
            }
        }

        // Downloads itemId from the google drive to byte[] data in memory.
        public IntPtr Download(string itemId, byte[] data)
        {
            // Writes into the caller's array, so the array must stay unchanged until the transfer
            // completes.
            lock (this)
            {
                if (context != IntPtr.Zero && state != ConnectionState.Disconnecting)
                {
                    IntPtr utf8ItemId = IxdaZoHelper.NativeUtf8FromString(itemId);
                    // Pinning keeps the array at a fixed address for native code; the handle is
                    // stored by that address so OnTransferCompleted can free it.
                    GCHandle pinnedBuffer = GCHandle.Alloc(data, GCHandleType.Pinned);
                    IntPtr dataPtr = Marshal.UnsafeAddrOfPinnedArrayElement(data, 0);
                    bufferHandles.Add(dataPtr, pinnedBuffer);

                    // The whole array length is offered as capacity; the id is passed directly
                    // instead of being staged with AddItem.
                    IntPtr transfer = GoogleDriveNativeAPI.GetToMem(context, dataPtr, (uint)data.Length, utf8ItemId);
                    IntPtr tag = AddProgressTransfer(transfer);
                    IxdaZoHelper.FreeNativeUtf8(utf8ItemId);
                    return tag;
                }
            }

            return IntPtr.Zero;
        }
        /// <summary>
        /// Downloads itemId from the google drive to destinationDirectoryPath with optional TransferMode detect conflicts or overwrite.
        /// </summary>
        /// <param name="itemId">Google drive item file id to transfer.</param>
        /// <param name="itemName">Google drive item file name to transfer.</param>
        /// <param name="destinationDirectoryPath">Destinated locally directory path.</param>
        /// <param name="transferMode">TransferMode destination option.</param>
        public IntPtr Download(string itemId, string itemName, string destinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_DETECT_CONFLICTS)
        {
            lock (this)
            {
                if (context != IntPtr.Zero && state != ConnectionState.Disconnecting)
                {
                    // The single-file download stages one item and then calls Get with the local
                    // directory and the conflict mode byte.
                    IntPtr utf8ItemId = IxdaZoHelper.NativeUtf8FromString(itemId);
                    IntPtr utf8ItemName = IxdaZoHelper.NativeUtf8FromString(itemName);
                    _ = GoogleDriveNativeAPI.AddItem(context, utf8ItemId, utf8ItemName);
                    IxdaZoHelper.FreeNativeUtf8(utf8ItemName);
                    IxdaZoHelper.FreeNativeUtf8(utf8ItemId);
                    IntPtr fileLocalPath = IxdaZoHelper.NativeUtf8FromString(destinationDirectoryPath);

                    IntPtr transfer = GoogleDriveNativeAPI.Get(context, fileLocalPath, (byte)transferMode);
                    IntPtr tag = AddProgressTransfer(transfer);
                    IxdaZoHelper.FreeNativeUtf8(fileLocalPath);
                    return tag;
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Downloads itemsIds from the google drive to destinationDirectoryPath with optional TransferMode detect conflicts or overwrite.
        /// </summary>
        /// <param name="itemsIds">Google drive item file ids to transfer.</param>
        /// <param name="itemNames">Google drive item file names to transfer.</param>
        /// <param name="destinationDirectoryPath">Destinated locally directory path.</param>
        /// <param name="transferMode">TransferMode destination option.</param>
        public IntPtr Download(string[] itemIds, string[] itemNames, string destinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_DETECT_CONFLICTS)
        {
            lock (this)
            {
                if (context != IntPtr.Zero && state != ConnectionState.Disconnecting)
                {
                    // All pairs are staged before Get starts one transfer that covers every staged
                    // item.
                    var count = 0;
                    foreach (var itemId in itemIds)
                    {
                        IntPtr utf8ItemId = IxdaZoHelper.NativeUtf8FromString(itemId);
                        IntPtr utf8ItemName = IxdaZoHelper.NativeUtf8FromString(itemNames[count]);
                        _ = GoogleDriveNativeAPI.AddItem(context, utf8ItemId, utf8ItemName);
                        IxdaZoHelper.FreeNativeUtf8(utf8ItemName);
                        IxdaZoHelper.FreeNativeUtf8(utf8ItemId);
                        count++;
                    }
                    IntPtr fileLocalPath = IxdaZoHelper.NativeUtf8FromString(destinationDirectoryPath);

                    IntPtr transfer = GoogleDriveNativeAPI.Get(context, fileLocalPath, (byte)transferMode);
                    IntPtr tag = AddProgressTransfer(transfer);
                    IxdaZoHelper.FreeNativeUtf8(fileLocalPath);
                    return tag;
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Downloads folder itemId from the google drive with name itemName to destinationDirectoryPath with optional TransferMode detect conflicts or overwrite.
        /// </summary>
        /// <param name="itemId">Google drive item folder id to transfer.</param>
        /// <param name="itemName">Google drive item folder name to transfer.</param>
        /// <param name="destinationDirectoryPath">Destinated locally directory path.</param>
        /// <param name="transferMode">TransferMode destination option.</param>
        public IntPtr DownloadFolder(string itemId, string itemName, string destinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_DETECT_CONFLICTS)
        {
            lock (this)
            {
                if (context != IntPtr.Zero && state != ConnectionState.Disconnecting)
                {
                    // Same staging as Download, but GetFolder is started instead of Get.
                    IntPtr utf8ItemId = IxdaZoHelper.NativeUtf8FromString(itemId);
                    IntPtr utf8ItemName = IxdaZoHelper.NativeUtf8FromString(itemName);
                    _ = GoogleDriveNativeAPI.AddItem(context, utf8ItemId, utf8ItemName);
                    IxdaZoHelper.FreeNativeUtf8(utf8ItemName);
                    IxdaZoHelper.FreeNativeUtf8(utf8ItemId);
                    IntPtr fileLocalPath = IxdaZoHelper.NativeUtf8FromString(destinationDirectoryPath);

                    IntPtr transfer = GoogleDriveNativeAPI.GetFolder(context, fileLocalPath, (byte)transferMode);
                    IntPtr tag = AddProgressTransfer(transfer);
                    IxdaZoHelper.FreeNativeUtf8(fileLocalPath);

                    return tag;
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Downloads folders itemIds from the google drive with name itemNames to destinationDirectoryPath with optional TransferMode detect conflicts or overwrite.
        /// </summary>
        /// <param name="itemsIds">Google drive item folder ids to transfer.</param>
        /// <param name="itemNames">Google drive item folder names to transfer.</param>
        /// <param name="destinationDirectoryPath">Destinated locally directory path.</param>
        /// <param name="transferMode">TransferMode destination option.</param>
        public IntPtr DownloadFolder(string[] itemIds, string[] itemNames, string destinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_DETECT_CONFLICTS)
        {
            lock (this)
            {
                if (context != IntPtr.Zero && state != ConnectionState.Disconnecting)
                {
                    // Stages every folder pair, then one GetFolder transfer covers them all.
                    var count = 0;
                    foreach (var itemId in itemIds)
                    {
                        IntPtr utf8ItemId = IxdaZoHelper.NativeUtf8FromString(itemId);
                        IntPtr utf8ItemName = IxdaZoHelper.NativeUtf8FromString(itemNames[count]);
                        _ = GoogleDriveNativeAPI.AddItem(context, utf8ItemId, utf8ItemName);
                        IxdaZoHelper.FreeNativeUtf8(utf8ItemName);
                        IxdaZoHelper.FreeNativeUtf8(utf8ItemId);
                        count++;
                    }
                    IntPtr fileLocalPath = IxdaZoHelper.NativeUtf8FromString(destinationDirectoryPath);

                    IntPtr transfer = GoogleDriveNativeAPI.GetFolder(context, fileLocalPath, (byte)transferMode);
                    IntPtr tag = AddProgressTransfer(transfer);
                    IxdaZoHelper.FreeNativeUtf8(fileLocalPath);

                    return tag;
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Purge all the user's trashed files.
        /// </summary>
        public IntPtr EmptyTrash()
        {
            lock (this)
            {
                IntPtr transfer = GoogleDriveNativeAPI.EmptyTrash(context);
            }

            return IntPtr.Zero;
        }

        public void GenerateCodeVerifier(byte[] data)
        {
            // Pins data so its address can be passed with the length to the native generator; the
            // handle is freed right after the native call returns.
            GCHandle pinnedBuffer = GCHandle.Alloc(data, GCHandleType.Pinned);
            IntPtr dataPtr = Marshal.UnsafeAddrOfPinnedArrayElement(data, 0);
            if (!bufferHandles.ContainsKey(dataPtr))
            {
                bufferHandles.Add(dataPtr, pinnedBuffer);
            }

            GoogleDriveNativeAPI.GenerateCodeVerifier(dataPtr, (uint)data.Length);
            pinnedBuffer.Free();
        }

        // Returns a transfer operation completed for all files

        public IIxdaZoResult GetCompletedTransfer(IntPtr transferId)
        {
            // Collects a single result by tag and leaves the others queued; it returns null when
            // that tag has not completed yet.
            lock (this)
            {
                int count = completedTransfers.Count;

                for (int index = 0; index < count; index++)
                {
                    GoogleDriveResult result = (GoogleDriveResult)completedTransfers[index];

                    if (result.Id == transferId)
                    {
                        completedTransfers.RemoveAt(index);

                        if (idTransferMap.TryGetValue(transferId, out IntPtr transfer))
                        {
                            inProgressTransfers.Remove(transfer);

                            // As in CompletedTransfers, resumable results keep their tag mapping
                            // for a later Resume.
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

        // Returns an array of completed transfers for multi transfer ops

        public IIxdaZoResult[] GetCompletedTransfers()
        {
            // Drains the queue through CompletedTransfers, so these results are removed from it as
            // well.
            IIxdaZoResult[] ret = CompletedTransfers;

            if (ret != null)
            {
                return ret.OfType<IIxdaZoResult>().ToArray();
            }

            return new IIxdaZoResult[0];
        }

        /// <summary>
        /// Gets current item name buffer transfer index (useful with multiple item transfer.
        /// </summary>
        public int GetItemNameIndex(IntPtr transferId)
        {
            // Returns 0 for an unknown tag, which cannot be told apart from index 0 of a known
            // one.
            lock (this)
            {
                if (idTransferMap.TryGetValue(transferId, out IntPtr nativeTransfer))
                {
                    return GoogleDriveNativeAPI.TransferContextGetItemNameIndex(nativeTransfer);
                }
            }

            return 0;
        }

        public string GetRefreshToken()
        {
            string refreshToken = null;
            // Returns null when not connected; otherwise the native token is decoded from UTF-8
            // under the lock.
            lock (this)
            {
                if (context != IntPtr.Zero)
                {
                    refreshToken = IxdaZoHelper.StringFromNativeUtf8(GoogleDriveNativeAPI.GetRefreshToken(context));
                }
            }

            return refreshToken;
        }

        // Queries the item list under parentId.

        public IntPtr List(string parentId, bool sharedWithMeFiles)
        {
            // Listing is tracked like any transfer: its result arrives through the completion
            // queue under the returned tag.
            lock (this)
            {
                if (context != IntPtr.Zero && state != ConnectionState.Disconnecting)
                {
                    IntPtr utf8ParentId = IxdaZoHelper.NativeUtf8FromString(parentId);
                    IntPtr transfer = GoogleDriveNativeAPI.QueryList(context, utf8ParentId, sharedWithMeFiles);
                    IntPtr tag = AddProgressTransfer(transfer);
                    IxdaZoHelper.FreeNativeUtf8(utf8ParentId);

                    return tag;
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Moves itemId to newParentId with current parentId.
        /// </summary>
        /// <param name="itemId">Google drive item id to move.</param>
        /// <param name="itemName">Google drive item name.</param>
        /// <param name="newParentId">Destination id.</param>
        /// <param name="previousParentId">Item id to move.</param>
        /// <param name="transferMode">TransferMode destination option.</param>
        public IntPtr Move(string itemId, string itemName, string newParentId, string previousParentId, TransferMode transferMode = TransferMode.TRANSFER_MODE_DETECT_CONFLICTS)
        {
            lock (this)
            {
                if (context != IntPtr.Zero && state != ConnectionState.Disconnecting)
                {
                    // Staged items are moved from previousParentId to newParentId; both ids are
                    // freed after the native call and before the tag is registered.
                    IntPtr utf8ItemId = IxdaZoHelper.NativeUtf8FromString(itemId);
                    IntPtr utf8ItemName = IxdaZoHelper.NativeUtf8FromString(itemName);
                    _ = GoogleDriveNativeAPI.AddItem(context, utf8ItemId, utf8ItemName);
                    IxdaZoHelper.FreeNativeUtf8(utf8ItemName);
                    IxdaZoHelper.FreeNativeUtf8(utf8ItemId);
                    IntPtr destinationPath = IxdaZoHelper.NativeUtf8FromString(newParentId);
                    IntPtr previousFolderParent = IxdaZoHelper.NativeUtf8FromString(previousParentId);

                    IntPtr transfer = GoogleDriveNativeAPI.Move(context, destinationPath, previousFolderParent, (byte)transferMode);
                    IxdaZoHelper.FreeNativeUtf8(previousFolderParent);
                    IxdaZoHelper.FreeNativeUtf8(destinationPath);

                    return AddProgressTransfer(transfer);
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Moves itemsIds to newParentId with current parentId.
        /// </summary>
        /// <param name="itemsIds">Google drive items ids to list.</param>
        /// <param name="itemNames">Google drive items names.</param>
        /// <param name="newParentId">Destination id.</param>
        /// <param name="previousParentId">Items ids to move.</param>
        /// <param name="transferMode">TransferMode destination option.</param>
        public IntPtr Move(string[] itemIds, string[] itemNames, string newParentId, string previousParentId, TransferMode transferMode = TransferMode.TRANSFER_MODE_DETECT_CONFLICTS)
        {
            lock (this)
            {
                if (context != IntPtr.Zero && state != ConnectionState.Disconnecting)
                {
                    // All staged items share one previous parent and one destination.
                    var count = 0;
                    foreach (var itemId in itemIds)
                    {
                        IntPtr utf8ItemId = IxdaZoHelper.NativeUtf8FromString(itemId);
                        IntPtr utf8ItemName = IxdaZoHelper.NativeUtf8FromString(itemNames[count]);
                        _ = GoogleDriveNativeAPI.AddItem(context, utf8ItemId, utf8ItemName);
                        IxdaZoHelper.FreeNativeUtf8(utf8ItemName);
                        IxdaZoHelper.FreeNativeUtf8(utf8ItemId);
                        count++;
                    }
                    IntPtr destinationPath = IxdaZoHelper.NativeUtf8FromString(newParentId);
                    IntPtr previousFolderParent = IxdaZoHelper.NativeUtf8FromString(previousParentId);

                    IntPtr transfer = GoogleDriveNativeAPI.Move(context, destinationPath, previousFolderParent, (byte)transferMode);
                    IxdaZoHelper.FreeNativeUtf8(previousFolderParent);
                    IxdaZoHelper.FreeNativeUtf8(destinationPath);

                    return AddProgressTransfer(transfer);
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Creates a folder named newDirName under parentId as a tracked transfer, with the
        /// conflict mode passed as a byte.
        /// </summary>
        public IntPtr NewDir(string newDirName, string parentId, TransferMode transferMode = TransferMode.TRANSFER_MODE_DETECT_CONFLICTS)
        {
            lock (this)
            {
                if (context != IntPtr.Zero && state != ConnectionState.Disconnecting)
                {
                    IntPtr utf8NewDirName = IxdaZoHelper.NativeUtf8FromString(newDirName);
                    IntPtr utf8ParentId = IxdaZoHelper.NativeUtf8FromString(parentId);
                    IntPtr transfer = GoogleDriveNativeAPI.NewDir(context, utf8NewDirName, utf8ParentId, (byte)transferMode);
                    IntPtr tag = AddProgressTransfer(transfer);
                    IxdaZoHelper.FreeNativeUtf8(utf8ParentId);
                    IxdaZoHelper.FreeNativeUtf8(utf8NewDirName);
                    return tag;
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Pauses transfer with transferId
        /// </summary>
        /// <param name="transferId">transfer to pause.</param>
        public void PauseTransfer(IntPtr transferId)
        {
            // Unlike the start operations, pausing is allowed while disconnecting, as long as a
            // context exists.
            lock (this)
            {
                if (context != IntPtr.Zero)
                {
                    if (idTransferMap.TryGetValue(transferId, out IntPtr nativeTransfer))
                    {
                        _ = GoogleDriveNativeAPI.PauseTransfer(context, nativeTransfer);
                    }
                }
            }
        }

        // Gets the current progress for a transfer

        public ITransferProgress PeekTransferProgress(IntPtr transferId)
        {
            // The returned object is the same record the callback thread updates, so its values
            // change after it is returned; null means the tag is unknown or its result was already
            // collected.
            lock (this)
            {
                if (idTransferMap.TryGetValue(transferId, out IntPtr transfer))
                {
                    if (inProgressTransfers.TryGetValue(transfer, out TransferProgress progress))
                    {
                        return progress;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The item, its new name and its parent go directly to native Rename, together with the
        /// directory flag and the conflict mode.
        /// </summary>
        public IntPtr Rename(string itemId, string newName, string parentId, bool isDirectory, TransferMode transferMode = TransferMode.TRANSFER_MODE_DETECT_CONFLICTS)
        {
            lock (this)
            {
                if (context != IntPtr.Zero && state != ConnectionState.Disconnecting)
                {

                    IntPtr utf8ItemId = IxdaZoHelper.NativeUtf8FromString(itemId);
                    IntPtr utf8NewName = IxdaZoHelper.NativeUtf8FromString(newName);
                    IntPtr utf8ParentId = IxdaZoHelper.NativeUtf8FromString(parentId);
                    IntPtr transfer = GoogleDriveNativeAPI.Rename(context, utf8ItemId, utf8NewName, utf8ParentId, (byte)transferMode, isDirectory);
                    IntPtr tag = AddProgressTransfer(transfer);
                    IxdaZoHelper.FreeNativeUtf8(utf8ParentId);
                    IxdaZoHelper.FreeNativeUtf8(utf8NewName);
                    IxdaZoHelper.FreeNativeUtf8(utf8ItemId);

                    return tag;
                }
            }

            return IntPtr.Zero;
        }

        // Resumes transfer with given transferId

        public IntPtr Resume(IntPtr transferId, string[] overwritePaths)
        {
            lock (this)
            {
                // A tag is found only while its mapping exists, which after collection holds only
                // for resumable results.
                if (context != IntPtr.Zero && state != ConnectionState.Disconnecting)
                {
                    if (idTransferMap.TryGetValue(transferId, out IntPtr nativeTransfer))
                    {
                        // Each overwrite path is staged before the resume call; null skips
                        // staging.
                        if (overwritePaths != null)
                        {
                            foreach (string path in overwritePaths)
                            {
                                IntPtr utf8Path = IxdaZoHelper.NativeUtf8FromString(path);
                                _ = GoogleDriveNativeAPI.AddItemResume(context, utf8Path);
                                IxdaZoHelper.FreeNativeUtf8(utf8Path);
                            }
                        }

                        // Resuming yields a new native transfer registered under a new tag, which
                        // callers must use from now on; the old tag mapping is left in place.
                        IntPtr transfer = GoogleDriveNativeAPI.Resume(context, nativeTransfer, false);
                        transferId = AddProgressTransfer(transfer);

                        return transferId;
                    }
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Resumes transfer using identical file overwrite on resume.
        /// </summary>
        /// <param name="transferId">transfer to resume.</param>
        public IntPtr ResumeOverwriteAll(IntPtr transferId)
        {
            lock (this)
            {
                if (context != IntPtr.Zero && state != ConnectionState.Disconnecting)
                {
                    if (idTransferMap.TryGetValue(transferId, out IntPtr nativeTransfer))
                    {
                        // The true flag selects overwriting for the resumed transfer instead of
                        // staging individual paths.
                        IntPtr transfer = GoogleDriveNativeAPI.Resume(context, nativeTransfer, true);
                        transferId = AddProgressTransfer(transfer);

                        return transferId;
                    }
                }
            }

            return IntPtr.Zero;
        }
        /// <summary>
        /// Resumes transfer using identical file skip on resume.
        /// </summary>
        /// <param name="transferId">Transfer to resume.</param>
        public IntPtr ResumeSkipAll(IntPtr transferId)
        {
            lock (this)
            {
                if (context != IntPtr.Zero && state != ConnectionState.Disconnecting)
                {
                    if (idTransferMap.TryGetValue(transferId, out IntPtr nativeTransfer))
                    {
                        // Resumes with the flag false and no staged paths, registering the result
                        // under a new tag.
                        IntPtr transfer = GoogleDriveNativeAPI.Resume(context, nativeTransfer, false);
                        transferId = AddProgressTransfer(transfer);

                        return transferId;
                    }
                }
            }

            return IntPtr.Zero;
        }

        // Unpauses transfer with transferId
        public void UnpauseTransfer(IntPtr transferId)
        {
            lock (this)
            {
                // Allowed during Disconnecting, like PauseTransfer, since it only needs a live
                // context.
                if (context != IntPtr.Zero)
                {
                    if (idTransferMap.TryGetValue(transferId, out IntPtr nativeTransfer))
                    {
                        _ = GoogleDriveNativeAPI.UnpauseTransfer(context, nativeTransfer);
                    }
                }
            }
        }

        /// <summary>
        /// Uploads data from byte[] in memory to itemName in the google drive parentId.
        /// </summary>
        /// <param name="data">byte[] data to upload.</param>
        /// <param name="itemName">Google drive item name.</param>
        /// <param name="parentId">Parent folder id to upload.</param>
        /// <param name="transferMode">TransferMode destination option.</param>
        public IntPtr Upload(byte[] data, string itemName, string parentId, TransferMode transferMode = TransferMode.TRANSFER_MODE_DETECT_CONFLICTS)
        {
            // The caller's array is pinned until completion, as in the memory download, and must
            // not be changed before then.
            lock (this)
            {
                if (context != IntPtr.Zero && state != ConnectionState.Disconnecting)
                {
                    IntPtr utf8ItemName = IxdaZoHelper.NativeUtf8FromString(itemName);
                    IntPtr utf8ParentId = IxdaZoHelper.NativeUtf8FromString(parentId);
                    GCHandle pinnedBuffer = GCHandle.Alloc(data, GCHandleType.Pinned);
                    IntPtr dataPtr = Marshal.UnsafeAddrOfPinnedArrayElement(data, 0);
                    bufferHandles.Add(dataPtr, pinnedBuffer);

                    // Name, parent, address, length and conflict mode go in one call; nothing is
                    // staged with AddItem here.
                    IntPtr transfer = GoogleDriveNativeAPI.PutFromMem(context, utf8ItemName, utf8ParentId, dataPtr, (uint)data.Length, (byte)transferMode);
                    IntPtr tag = AddProgressTransfer(transfer);
                    IxdaZoHelper.FreeNativeUtf8(utf8ParentId);
                    IxdaZoHelper.FreeNativeUtf8(utf8ItemName);
                    return tag;
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Uploads localFilePath to itemName in the google drive newParentId.
        /// </summary>
        /// <param name="localFilePath">Local file path to upload.</param>
        /// <param name="itemName">Google drive item name.</param>
        /// <param name="newParentId">Parent folder id to upload.</param>
        /// <param name="transferMode">TransferMode destination option.</param>
        public IntPtr Upload(string localDirectoryPath, string itemName, string newParentId, TransferMode transferMode = TransferMode.TRANSFER_MODE_DETECT_CONFLICTS)
        {
            lock (this)
            {
                if (context != IntPtr.Zero && state != ConnectionState.Disconnecting)
                {
                    // AddLocalItem stages a local path with the name it should get on the drive;
                    // Put then uploads everything staged into newParentId.
                    IntPtr localPath = IxdaZoHelper.NativeUtf8FromString(localDirectoryPath);
                    IntPtr utf8ItemName = IxdaZoHelper.NativeUtf8FromString(itemName);
                    _ = GoogleDriveNativeAPI.AddLocalItem(context, localPath, utf8ItemName);

                    IxdaZoHelper.FreeNativeUtf8(utf8ItemName);
                    IxdaZoHelper.FreeNativeUtf8(localPath);

                    IntPtr destinationPath = IxdaZoHelper.NativeUtf8FromString(newParentId);

                    IntPtr transfer = GoogleDriveNativeAPI.Put(context, destinationPath, (byte)transferMode);
                    IntPtr tag = AddProgressTransfer(transfer);
                    IxdaZoHelper.FreeNativeUtf8(destinationPath);
                    return tag;
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Uploads localDirectoryPaths to itemNames in the google drive newParentId.
        /// </summary>
        /// <param name="localDirectoryPaths">Array of local file paths to upload.</param>
        /// <param name="itemNames">Array of google drive item names.</param>
        /// <param name="newParentId">Parent folder id to upload.</param>
        /// <param name="transferMode">TransferMode destination option.</param>
        public IntPtr Upload(string[] localDirectoryPaths, string[] itemNames, string newParentId, TransferMode transferMode = TransferMode.TRANSFER_MODE_DETECT_CONFLICTS)
        {
            lock (this)
            {
                if (context != IntPtr.Zero && state != ConnectionState.Disconnecting)
                {
                    // localDirectoryPaths and itemNames are paired by position; itemNames needs at
                    // least as many entries.
                    var count = 0;
                    foreach (var localDirectoryPath in localDirectoryPaths)
                    {
                        IntPtr localPath = IxdaZoHelper.NativeUtf8FromString(localDirectoryPath);
                        IntPtr utf8ItemName = IxdaZoHelper.NativeUtf8FromString(itemNames[count]);
                        _ = GoogleDriveNativeAPI.AddLocalItem(context, localPath, utf8ItemName);
                        IxdaZoHelper.FreeNativeUtf8(utf8ItemName);
                        IxdaZoHelper.FreeNativeUtf8(localPath);
                        count++;
                    }

                    IntPtr destinationPath = IxdaZoHelper.NativeUtf8FromString(newParentId);

                    IntPtr transfer = GoogleDriveNativeAPI.Put(context, destinationPath, (byte)transferMode);
                    IntPtr tag = AddProgressTransfer(transfer);
                    IxdaZoHelper.FreeNativeUtf8(destinationPath);
                    return tag;
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Uploads the folder at localDirectoryPath to itemName in the google drive newParentId.
        /// </summary>
        /// <param name="localDirectoryPath">Local folder path to upload.</param>
        /// <param name="itemName">Google drive item name.</param>
        /// <param name="newParentId">Parent folder id to upload.</param>
        /// <param name="transferMode">TransferMode destination option.</param>
        public IntPtr UploadFolder(string localDirectoryPath, string itemName, string newParentId, TransferMode transferMode = TransferMode.TRANSFER_MODE_DETECT_CONFLICTS)
        {
            lock (this)
            {
                if (context != IntPtr.Zero && state != ConnectionState.Disconnecting)
                {
                    // Same staging as Upload, but PutFolder starts the transfer so the path is
                    // treated as a folder.
                    IntPtr localPath = IxdaZoHelper.NativeUtf8FromString(localDirectoryPath);
                    IntPtr utf8ItemName = IxdaZoHelper.NativeUtf8FromString(itemName);
                    _ = GoogleDriveNativeAPI.AddLocalItem(context, localPath, utf8ItemName);

                    IxdaZoHelper.FreeNativeUtf8(utf8ItemName);
                    IxdaZoHelper.FreeNativeUtf8(localPath);

                    IntPtr destinationPath = IxdaZoHelper.NativeUtf8FromString(newParentId);

                    IntPtr transfer = GoogleDriveNativeAPI.PutFolder(context, destinationPath, (byte)transferMode);
                    IntPtr tag = AddProgressTransfer(transfer);
                    IxdaZoHelper.FreeNativeUtf8(destinationPath);

                    return tag;
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Uploads folders the paths at localFilePaths to itemNames in the google drive newParentId.
        /// </summary>
        /// <param name="localDirectoryPaths">Array of local file paths to upload.</param>
        /// <param name="itemNames">Array of google drive item names.</param>
        /// <param name="newParentId">Parent folder id to upload.</param>
        /// <param name="transferMode">TransferMode destination option.</param>
        public IntPtr UploadFolder(string[] localDirectoryPaths, string[] itemNames, string newParentId, TransferMode transferMode = TransferMode.TRANSFER_MODE_DETECT_CONFLICTS)
        {
            lock (this)
            {
                if (context != IntPtr.Zero && state != ConnectionState.Disconnecting)
                {
                    // Every folder pair is staged, then one PutFolder transfer uploads them all.
                    var count = 0;
                    foreach (var localDirectoryPath in localDirectoryPaths)
                    {
                        IntPtr localPath = IxdaZoHelper.NativeUtf8FromString(localDirectoryPath);
                        IntPtr utf8ItemName = IxdaZoHelper.NativeUtf8FromString(itemNames[count]);
                        _ = GoogleDriveNativeAPI.AddLocalItem(context, localPath, utf8ItemName);
                        IxdaZoHelper.FreeNativeUtf8(utf8ItemName);
                        IxdaZoHelper.FreeNativeUtf8(localPath);
                        count++;
                    }

                    IntPtr destinationPath = IxdaZoHelper.NativeUtf8FromString(newParentId);

                    IntPtr transfer = GoogleDriveNativeAPI.PutFolder(context, destinationPath, (byte)transferMode);
                    IntPtr tag = AddProgressTransfer(transfer);
                    IxdaZoHelper.FreeNativeUtf8(destinationPath);

                    return tag;
                }
            }

            return IntPtr.Zero;
        }

        #endregion Methods

        #region Internals

        // Called from a background thread when something interesting changes in the state of the connection

        private static long OnCallbackFromNative(ushort handle, ushort method, long p)
        {
            // Every native callback arrives here; handle is the slot index given to CreateContext,
            // and p is either a plain value or a pointer to a method-specific structure.
            GoogleDriveClient item;

            // Slot read under the list lock because Connect and OnDisconnected write it from other
            // threads.
            lock (instances)
            {
                item = (GoogleDriveClient)instances[handle];
            }

            // Exceptions are caught so none propagates into native code; the first one is recorded
            // and 0 is returned.
            try
            {
                switch ((MethodId)method)
                {
                    case MethodId.CALLBACK_NEED_STRING:
                        {
                            // The returned pointer is a fresh native UTF-8 string, or IntPtr.Zero
                            // for an unknown id.
                            return (long)item.OnNeedString((ushort)p);
                        }

                    case MethodId.CALLBACK_RELEASE_STRING:
                        {
                            item.OnReleaseString(new IntPtr(p));
                            return 0;
                        }

                    case MethodId.CALLBACK_NEED_VALUE:
                        {
                            return item.OnNeedValue((ushort)p);
                        }

                    case MethodId.CALLBACK_RESULT:
                        {
                            // Stored for DisconnectionReason; no event is raised.
                            item.result = (CompletionCode)p;
                            return 0;
                        }

                    case MethodId.CALLBACK_DISCONNECTED:
                        {
                            item.OnDisconnected();
                            return 0;
                        }

                    case MethodId.CALLBACK_LOG:
                        {
                            // p points to a native structure that is copied into a managed struct
                            // before its fields are used.
                            CallbackArgsLog cba = (CallbackArgsLog)Marshal.PtrToStructure(new IntPtr(p), typeof(CallbackArgsLog));
                            item.OnLog(cba.Type, cba.Text);
                            return 0;
                        }

                    case MethodId.CALLBACK_FILE_EXISTS:
                        {
                            return (long)item.OnFileExists(new IntPtr(p));
                        }

                    case MethodId.CALLBACK_SSH_SERVER_AUTHENTICATION:
                        {
                            CallbackArgsSshServerAuthentication sa = (CallbackArgsSshServerAuthentication)Marshal.PtrToStructure(new IntPtr(p), typeof(CallbackArgsSshServerAuthentication));
                            return (long)item.OnSshServerAuthentication(sa.Code, sa.FingerPrint);
                        }

                    case MethodId.CALLBACK_SSL_STACK_VERIFY:
                        {
                            // Handled by the helper without consulting this instance.
                            return (long)IxdaZoHelper.ValidateSslStack(new IntPtr(p));
                        }

                    case MethodId.CALLBACK_SSL_CERTIFICATE_VERIFY:
                        {
                            CallbackArgsSslCertificateVerify sa = (CallbackArgsSslCertificateVerify)Marshal.PtrToStructure(new IntPtr(p), typeof(CallbackArgsSslCertificateVerify));
                            // The certificate is DER bytes at CertificateDer with the given size,
                            // copied into managed memory by OnSslCertificateVerify.
                            return (long)item.OnSslCertificateVerify(sa.Reason, sa.CertificateDer, (int)sa.Size);
                        }

                    case MethodId.CALLBACK_CONNECTED:
                        {
                            item.OnConnected();
                            return 0;
                        }

                    case MethodId.CALLBACK_TRANSFER_COMPLETED:
                        {
                            item.OnTransferCompleted(new IntPtr(p));
                            return 0;
                        }

                    case MethodId.CALLBACK_PROGRESS_2:
                        {
                            // Carries the native transfer pointer, not the tag, so OnProgress can
                            // find the progress record.
                            CallbackArgsProgress2 p2 = (CallbackArgsProgress2)Marshal.PtrToStructure(new IntPtr(p), typeof(CallbackArgsProgress2));
                            item.OnProgress(p2.Transfer, p2.Progress, p2.Size, p2.Index);
                            return 0;
                        }
                }
            }
            catch (Exception e)
            {
                item.RecordCallbackException(e);
            }

            // Also the answer for method ids the switch does not handle.
            return 0;
        }

        private static void ReleaseContext(object info)
        {
            // Runs on the thread pool with the context boxed by QueueUserWorkItem.
            GoogleDriveNativeAPI.Release((IntPtr)info);
        }

        // Registers a transfer context with the interop layer.

        private IntPtr AddProgressTransfer(IntPtr transfer)
        {
            // Callers hold the instance lock, so both maps are changed consistently with the
            // callbacks. A zero transfer yields a zero tag, the same value operations return when
            // they cannot start.
            if (transfer != IntPtr.Zero)
            {
                // A resumed transfer can return a native pointer already tracked; its existing
                // record is kept.
                if (!inProgressTransfers.ContainsKey(transfer))
                {
                    inProgressTransfers.Add(transfer, new TransferProgress());
                }

                // The tag comes from native code, so the caller's identifier is whatever the
                // native transfer reports.
                IntPtr tag = GoogleDriveNativeAPI.GetTransferTag(transfer);

                try
                {
                    idTransferMap.Add(tag, transfer);
                }
                catch (ArgumentException)
                {
                    // Don't throw or break the chain here.  Just leave the first entry mapped
                    // as a fatal error in progress callback will hurt more than rarely having lost
                    // logging when distinguishing tags.
                }

                return tag;
            }

            return IntPtr.Zero;
        }

        private void OnConnected()
        {
            // Set without the lock, then the event is raised on the callback thread.
            state = ConnectionState.Connected;
            if (Connected != null)
            {
                Connected(this, null);
            }
        }

        private void OnDisconnected()
        {
            // The context is cleared under the lock so operations started from now on see no
            // context and return IntPtr.Zero.
            lock (this)
            {
                // The release is queued on the thread pool, so it does not run inside the native
                // callback that reported the disconnect.
                ThreadPool.QueueUserWorkItem(ReleaseContext, context);
                context = IntPtr.Zero;
                state = ConnectionState.Disconnected;
                // Cached passwords are dropped so the next connection asks the handlers again.
                cachedProxyPassword = null;
                cachedSshKeyPassword = null;
            }

            if (Disconnected != null)
            {
                Disconnected(this, null);
            }

            // The slot is freed after the event so InstanceFromContext can no longer find this
            // instance, and the freed slot becomes the next handle Connect uses.
            lock (instances)
            {
                int index = instances.IndexOf(this);
                instances[index] = null;
                freeHandle = instances.IndexOf(null);
            }
        }

        private ushort OnFileExists(IntPtr utf8FileName)
        {
            if (FileExist != null)
            {
                // The native UTF-8 name is decoded only when a handler exists.
                string fileName = IxdaZoHelper.StringFromNativeUtf8(utf8FileName);
                return (ushort)FileExist(this, fileName);
            }

            return 0;
        }

        private void OnLog(ushort logType, IntPtr utf8Text)
        {
            if (Log != null)
            {
                string text = IxdaZoHelper.StringFromNativeUtf8(utf8Text);
                Log(this, (LogType)logType, text);
            }
        }

        /// <summary>
        /// Each value is read at request time and copied into new native UTF-8 memory; unknown ids
        /// give IntPtr.Zero.
        /// </summary>
        private IntPtr OnNeedString(ushort stringId)
        {
            StringId s = (StringId)stringId;

            switch (s)
            {
                case StringId.ID_STRING_HOST:
                    {
                        return IxdaZoHelper.NativeUtf8FromString(Host);
                    }

                case StringId.ID_STRING_PROXY_HOST:
                    {
                        return IxdaZoHelper.NativeUtf8FromString(ProxyHost);
                    }

                case StringId.ID_STRING_PROXY_USER:
                    {
                        return IxdaZoHelper.NativeUtf8FromString(ProxyUser);
                    }

                case StringId.ID_STRING_PROXY_PASSWORD:
                    {
                        // Looked up in order: the ProxyPassword property, then the cached answer,
                        // then the NeedProxyPassword handler, whose reply is cached.
                        SecretString password = ProxyPassword;

                        if (password == null)
                        {
                            password = cachedProxyPassword;
                        }

                        if (password == null)
                        {
                            if (NeedProxyPassword != null)
                            {
                                password = NeedProxyPassword(this);
                                cachedProxyPassword = password;
                            }
                        }

                        // SecretString.Get supplies the native pointer instead of
                        // NativeUtf8FromString.
                        return password.Get();
                    }

                case StringId.ID_STRING_GD_REFRESH_TOKEN:
                    {
                        return IxdaZoHelper.NativeUtf8FromString(Auth_RefreshToken);
                    }
                case StringId.ID_STRING_GD_AUTH_CODE:
                    {
                        return IxdaZoHelper.NativeUtf8FromString(Auth_AuthCode);
                    }

                case StringId.ID_STRING_GD_AUTH_REDIRECT_URI:
                    {
                        return IxdaZoHelper.NativeUtf8FromString(Auth_RedirectUri);
                    }
                case StringId.ID_STRING_CODE_VERIFIER:
                    {
                        return IxdaZoHelper.NativeUtf8FromString(Auth_CodeVerifier);
                    }
                case StringId.ID_STRING_CLIENT_ID:
                    {
                        return IxdaZoHelper.NativeUtf8FromString(Auth_ClientId);
                    }

                case StringId.ID_STRING_CLIENT_SECRET:
                    {
                        return IxdaZoHelper.NativeUtf8FromString(Auth_ClientSecret);
                    }

                case StringId.ID_STRING_PROXY_SSH_KEY_TEXT:
                    {
                        return IxdaZoHelper.NativeUtf8FromString(SshKeyData);
                    }

                case StringId.ID_STRING_PROXY_SSH_KEY_PATH:
                    {
                        return IxdaZoHelper.NativeUtf8FromString(SshKeyPath);
                    }

                case StringId.ID_STRING_PROXY_SSH_KEY_PASSWORD:
                    {
                        // Same order as the proxy password: property, cache, then NeedKeyPassword
                        // with its answer cached.
                        SecretString password = SshKeyPassword;

                        if (password == null)
                        {
                            password = cachedSshKeyPassword;
                        }

                        if (password == null)
                        {
                            if (NeedKeyPassword != null)
                            {
                                password = NeedKeyPassword(this);
                                cachedSshKeyPassword = password;
                            }
                        }

                        return password.Get();
                    }

                case StringId.ID_STRING_SSH_KNOWNHOSTS_PATH:
                    {
                        // Both known-host paths come from static settings on IxdaZo and are shared
                        // by every instance.
                        return IxdaZoHelper.NativeUtf8FromString(IxdaZo.SshKnownHostsPath);
                    }

                case StringId.ID_STRING_SSL_CERTIFICATE_KNOWNHOSTS_PATH:
                    {
                        return IxdaZoHelper.NativeUtf8FromString(IxdaZo.SslCertificateKnownHostsPath);
                    }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Native numeric settings are read from properties at request time; unknown ids give 0.
        /// </summary>
        private long OnNeedValue(ushort valueId)
        {
            switch ((ValueId)valueId)
            {
                case ValueId.ID_VALUE_PROXY_PORT:
                    {
                        return ProxyPort;
                    }

                case ValueId.ID_VALUE_PROXY_TYPE:
                    {
                        return (int)ProxyType;
                    }

                case ValueId.ID_VALUE_PROXY_RESOLVE_HINT:
                    {
                        return (int)ProxyResolveHint;
                    }

                case ValueId.ID_VALUE_VERBOSE_LEVEL:
                    {
                        return VerboseLevel;
                    }

                // Inverted on purpose by the mapping: enabling command logging answers 0 to a
                // request named for disabling it, and disabling answers 1.
                case ValueId.ID_VALUE_NO_COMMAND_REPLY_LOG:
                    {
                        return IsCommandReplyLogEnabled ? 0 : 1;
                    }

                case ValueId.ID_VALUE_USE_AGENT:
                    {
                        // Booleans travel as 1 for true and 0 for false.
                        return UseAgent ? 1 : 0;
                    }
            }

            return 0;
        }

        private void OnProgress(IntPtr transfer, ulong progress, ulong size, ushort index)
        {
            // The stored record is updated under the lock; the event is raised after the lock is
            // released.
            lock (this)
            {
                if (inProgressTransfers.TryGetValue(transfer, out TransferProgress progressState))
                {
                    progressState.Progress = (long)progress;
                    progressState.Size = (long)size;
                }
            }

            if (Progress != null)
            {
                // The tag is fetched from native code again so listeners receive the same
                // identifier the operation returned.
                Progress(this, GoogleDriveNativeAPI.GetTransferTag(transfer), progress, size);
            }
        }

        private void OnReleaseString(IntPtr str)
        {
            // Frees a pointer native code hands back, using Marshal.FreeHGlobal.
            Marshal.FreeHGlobal(str);
        }

        private short OnSshServerAuthentication(ushort code, IntPtr utf8FingerPrint)
        {
            // The fingerprint is cached per instance: once cached, a matching server is answered
            // from the cache and a different one is answered unknown without asking the handler.
            // The handler's answer is cached unless it is unknown.
            lock (this)
            {
                string fingerPrint = IxdaZoHelper.StringFromNativeUtf8(utf8FingerPrint);

                if (sshFingerPrint != null)
                {
                    if (string.Compare(fingerPrint, sshFingerPrint) == 0)
                    {
                        return (short)SshServerAuthenticationResponse.SSH_SERVER_FINGERPRINT_CACHE;
                    }
                    else
                    {
                        return (short)SshServerAuthenticationResponse.SSH_SERVER_FINGERPRINT_UNKNOWN;
                    }
                }
                else if (SshServerAuthentication != null)
                {
                    SshServerAuthenticationResponse response = SshServerAuthentication(this, (SshServerAuthenticationCode)code, fingerPrint);
                    if (response != SshServerAuthenticationResponse.SSH_SERVER_FINGERPRINT_UNKNOWN)
                    {
                        sshFingerPrint = fingerPrint;
                    }
                    return (short)response;
                }
            }

            // Answer when neither a cached fingerprint nor a handler exists.
            return (short)SshServerAuthenticationResponse.SSH_SERVER_FINGERPRINT_UNKNOWN;
        }

        private short OnSslCertificateVerify(ushort reason, IntPtr certificateDer, int certificateSize)
        {
            lock (this)
            {
                // The DER bytes are copied into a managed array so the certificate can be built
                // from them.
                byte[] data = new byte[certificateSize];
                Marshal.Copy(certificateDer, data, 0, certificateSize);
                X509Certificate certificate = new X509Certificate(data);

                // A cached hash decides alone: a matching certificate gives CACHE and any other
                // gives UNKNOWN without asking the handler.
                if (sslCertificateHash != null)
                {
                    if (string.Compare(certificate.GetCertHashString(), sslCertificateHash) == 0)
                    {
                        return (short)SslCertificateVerifyResponse.SSL_CERTIFICATE_CACHE;
                    }
                    else
                    {
                        return (short)SslCertificateVerifyResponse.SSL_CERTIFICATE_UNKNOWN;
                    }
                }
                else if (SslCertificateVerify != null)
                {
                    SslCertificateVerifyResponse response = SslCertificateVerify(this, (SslCertificateVerifyCode)reason, certificate);

                    // Only a ONE_TIME answer caches the hash; other answers leave the handler in
                    // charge of the next check.
                    if (response == SslCertificateVerifyResponse.SSL_CERTIFICATE_ONE_TIME)
                    {
                        sslCertificateHash = certificate.GetCertHashString();
                    }

                    return (short)response;
                }
            }

            return (short)SslCertificateVerifyResponse.SSL_CERTIFICATE_UNKNOWN;
        }
        private void OnTransferCompleted(IntPtr transfer)
        {
            // Records how many results were already waiting before this one is added.
            int fireCompletionEvent = 0;

            lock (this)
            {
                // Built from the native transfer while holding the lock, then queued.
                GoogleDriveResult result = new GoogleDriveResult(transfer);
                fireCompletionEvent = completedTransfers.Count;
                int pos = completedTransfers.Add(result);

                if (inProgressTransfers.TryGetValue(transfer, out TransferProgress progressState))
                {
                    progressState.Completed = true;
                    // Final size and progress are read from native code so Peek callers see the
                    // end state even without a last progress callback.
                    progressState.Size = GoogleDriveNativeAPI.GetTransferSize(transfer);
                    progressState.Progress = GoogleDriveNativeAPI.GetTransferProgress(transfer);
                }

                IntPtr utf8Buffer = result.Buffer;
                if (utf8Buffer != IntPtr.Zero)
                {
                    // When the result reports a buffer that was pinned by Download or Upload, the
                    // handle is freed and forgotten here, so the array can move again.
                    if (bufferHandles.TryGetValue(utf8Buffer, out GCHandle buffer))
                    {
                        buffer.Free();
                        bufferHandles.Remove(utf8Buffer);
                    }
                }
            }

            // Raised only when the queue was empty before this result. Example: an empty queue
            // gives a count of 0 and the event fires; a second completion before anyone drains
            // gives 1 and no event, so handlers should drain all results each time.
            if (Completed != null && fireCompletionEvent == 0)
            {
                Completed(this, null);
            }
        }
        private void RecordCallbackException(Exception e)
        {
            // Keeps only the first exception; later ones are dropped.
            if (callbackException == null)
            {
                callbackException = e;
            }
        }

        #endregion Internals

        #region Structures

        /// <summary>
        /// Progress record shared by reference with callers of PeekTransferProgress; the callback
        /// thread writes it under the client lock.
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

        #endregion Structures

        #region Locals

        /// <summary>
        /// Held in a static field so the delegate passed to native code stays reachable for the
        /// garbage collector.
        /// </summary>
        private static CallbackFromNative callback;

        /// <summary>
        /// Index of the slot the next Connect will take; native code receives it as a ushort
        /// handle.
        /// </summary>
        private static int freeHandle;

        /// <summary>
        /// Slot list of connected clients; its index is the callback handle and null marks a free
        /// slot.
        /// </summary>
        private static ArrayList instances;

        private SecretString cachedProxyPassword;
        private SecretString cachedSshKeyPassword;
        /// <summary>
        /// Holds the first exception thrown while handling a native callback.
        /// </summary>
        private Exception callbackException;

        private IntPtr context;

        /// <summary>
        /// Last completion code delivered by CALLBACK_RESULT.
        /// </summary>
        private CompletionCode result;

        /// <summary>
        /// Fingerprint accepted by the SSH handler and answered from cache afterwards.
        /// </summary>
        private string sshFingerPrint;

        /// <summary>
        /// Certificate hash cached after a ONE_TIME answer.
        /// </summary>
        private string sslCertificateHash;

        private ConnectionState state;

        private short transferChannelCount;

        static GoogleDriveClient()
        {
            // One null slot is seeded so freeHandle 0 points at a valid free slot for the first
            // Connect.
            instances = new ArrayList();
            freeHandle = 0;
            instances.Add(null);
            // Assigned once for every instance, so all contexts share this delegate.
            callback = OnCallbackFromNative;
        }

        public GoogleDriveClient()
        {
            completedTransfers = new ArrayList();
            bufferHandles = new Dictionary<IntPtr, GCHandle>();
            inProgressTransfers = new Dictionary<IntPtr, TransferProgress>();
            idTransferMap = new Dictionary<IntPtr, IntPtr>();
            state = ConnectionState.Disconnected;
            // Starts with 5 channels; the setter clamps later changes to 1..100.
            transferChannelCount = 5;
        }

        #endregion Locals
    }
}
