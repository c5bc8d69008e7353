/*
 * Wraps a native SFTP context behind a managed client. Each instance owns one context, created in
 * Connect and released after the native side reports disconnection. Every operation turns paths
 * into native UTF-8 strings, queues items with AddItem, starts a native transfer and registers it
 * through AddProgressTransfer, so the caller gets the transfer's tag as an id. The native side
 * calls one shared static delegate with a ushort handle; OnCallbackFromNative uses it as an index
 * into the static instances list and dispatches to handlers that supply settings, answer host-key
 * and certificate prompts, track progress and collect results. Instance state is guarded by
 * lock(this) and the registry by lock(instances), and Connect takes them in that order.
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
	/// <summary>
	/// Ids handed to callers are native transfer tags. idTransferMap turns an id back into the
	/// native transfer handle, and that handle is the key of inProgressTransfers and the value the
	/// progress and completion callbacks report.
	/// </summary>
	public class SftpClient : IIxdaZoRemoteCopyClient
	{
		/// <summary>
		/// Kept in a static field so the delegate given to every CreateContext call stays reachable
		/// by the garbage collector while native code may still call it.
		/// </summary>
		static CallbackFromNative callback;

		/// <summary>
		/// Registry slot that the next Connect passes to CreateContext. The native side sends it
		/// back as the handle argument of each callback, and OnCallbackFromNative uses it as an
		/// index into instances.
		/// </summary>
		static int freeHandle;

		// Instances need to be kept in a global list because SFTPNetLib callbacks
		// can only be forwarded to non-static C# methods
		static ArrayList instances;

		// Stores the handles to the transfer buffers in SFTPNetLib
		readonly Dictionary<IntPtr, GCHandle> bufferHandles;

		/// <summary>
		/// SftpResult objects in completion order, added by OnTransferCompleted and removed only
		/// when a caller collects them.
		/// </summary>
		readonly ArrayList completedTransfers;
		/// <summary>
		/// Created when a transfer starts and marked Completed when it ends. It is removed only
		/// when its result is collected, so PeekTransferProgress still sees the final values in
		/// between.
		/// </summary>
		readonly Dictionary<IntPtr, TransferProgress> inProgressTransfers;
		/// <summary>
		/// Maps tag to native handle. The entry of a resumable result outlives collection, so
		/// Resume, Pause and Abort can still reach the handle.
		/// </summary>
		readonly Dictionary<IntPtr, IntPtr> idTransferMap;

		/// <summary>
		/// Secrets obtained from the Need* events, reused for later requests during the same
		/// connection and set to null in OnDisconnected.
		/// </summary>
		SecretString cachedPassword;
		SecretString cachedProxyPassword;
		SecretString cachedSshKeyPassword;
		/// <summary>
		/// Holds the first exception thrown by a callback handler; RecordCallbackException ignores
		/// later ones.
		/// </summary>
		Exception callbackException;
		/// <summary>
		/// IntPtr.Zero means no native context; nearly every public method checks this before
		/// calling native code.
		/// </summary>
		IntPtr context;
		bool isShowingHiddenFiles;

		// Access to all instance properties and fields
		// has to be done with a lock on the instance
		CompletionCode disconnectionReason;
		/// <summary>
		/// Fingerprint that was not denied once; later server authentications are compared against
		/// it instead of raising the event again.
		/// </summary>
		string sshFingerPrint;
		/// <summary>
		/// Certificate hash string kept after an SSL_CERTIFICATE_ONE_TIME answer; later
		/// verifications are compared against it.
		/// </summary>
		string sslCertificateHash;
		ConnectionState state;

		/// <summary>
		/// Seeds the registry with one null slot so the first Connect claims slot 0, and creates
		/// the single delegate that every native context shares.
		/// </summary>
		static SftpClient()
		{
			instances = new ArrayList();

			freeHandle = 0;
			instances.Add(null);

			callback = OnCallbackFromNative;
		}

		/// <summary>
		/// TransferBufferSize is handed to the native context only inside Connect, so changing it
		/// afterwards affects only the next connection.
		/// </summary>
		public SftpClient()
		{
			Port = 22;
			TransferBufferSize = 50000;

			completedTransfers = new ArrayList();
			bufferHandles = new Dictionary<IntPtr, GCHandle>();
			inProgressTransfers = new Dictionary<IntPtr, TransferProgress>();
			idTransferMap = new Dictionary<IntPtr, IntPtr>();

			state = ConnectionState.Disconnected;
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

		#region Public properties

		/// <summary>
		/// Counts results waiting for collection without removing them.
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
		/// Reading this property drains the queue. With three waiting results it returns all three,
		/// and a second read returns an empty array. For each result it drops the progress entry
		/// and, unless the result is resumable, the id mapping as well.
		/// </summary>
		public SftpResult[] CompletedTransfers
		{
			get
			{
				lock (this)
				{
					int count = completedTransfers.Count;
					var results = new SftpResult[count];

					for (int i = 0; i < count; i++)
					{
						var result = (SftpResult) completedTransfers[i];
						results[i] = result;

						IntPtr transferHandle;
						if (idTransferMap.TryGetValue(result.Id, out transferHandle))
						{
							bool removed = inProgressTransfers.Remove(transferHandle);
						}

						if (!result.IsResumable)
						{
							bool removed = idTransferMap.Remove(result.Id);
						}
					}

					// Removes exactly the entries copied above. OnTransferCompleted also needs
					// lock(this), so nothing can be appended while this runs.
					completedTransfers.RemoveRange(0, count);
					return results;
				}
			}
		}

		public IntPtr Context => context;

		/// <summary>
		/// Includes finished transfers whose results have not been collected yet, because entries
		/// leave inProgressTransfers only on collection.
		/// </summary>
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

		public CompletionCode DisconnectionReason => disconnectionReason;

		/// <summary>
		/// Returns null while there is no context; otherwise it converts the native value again on
		/// every read.
		/// </summary>
		public string HomeDir
		{
			get
			{
				string res = null;

				lock (this)
				{
					if (context != IntPtr.Zero)
					{
						res = IxdaZoHelper.StringFromNativeUtf8(SftpNativeAPI.GetHomeDir(context));
					}
				}

				return res;
			}
		}

		public int TransferChannelCount => 1;

		/// <summary>
		/// Connection settings like this one are never pushed to native code. OnNeedString and
		/// OnNeedValue read them when the native context asks for them during Connect.
		/// </summary>
		public string Host { get; set; }

		/// <summary>
		/// The value is stored even while disconnected, and Connect applies it to the new context,
		/// so it can be set before connecting.
		/// </summary>
		public bool IsShowingHiddenFiles
		{
			get
			{
				return isShowingHiddenFiles;
			}

			set
			{
				lock (this)
				{
					isShowingHiddenFiles = value;

					if (context != IntPtr.Zero)
					{
						SftpNativeAPI.SetShowHidden(context, (byte) (isShowingHiddenFiles ? 1 : 0));
					}
				}
			}
		}

		/// <summary>
		/// When null, OnNeedString falls back to the cached value and then to the NeedPassword
		/// event.
		/// </summary>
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

		public ConnectionState State => state;

		public int TransferBufferSize { get; set; }

		public bool UseAgent { get; set; }

		public string User { get; set; }

		public short VerboseLevel { get; set; }

		#endregion Public properties

		#region Public methods

		/// <summary>
		/// Copies the registry under its lock and checks each client under that client's own lock
		/// afterwards. It therefore never holds lock(instances) while taking a client lock, which
		/// is the reverse of the order Connect uses. Returns null when no registered client has
		/// that context.
		/// </summary>
		public static SftpClient InstanceFromContext(IntPtr context)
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
					var client = (SftpClient) snapshot[i];
					if (client == null)
					{
						continue;
					}

					lock (client)
					{
						if (client.context == context)
						{
							return client;
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// An id with no mapping, or a client with no context, is silently ignored.
		/// </summary>
		public void Abort(IntPtr transferId)
		{
			lock (this)
			{
				IntPtr transferHandle;
				if (idTransferMap.TryGetValue(transferId, out transferHandle))
				{
					if (context != IntPtr.Zero)
					{
						SftpNativeAPI.Abort(context, transferHandle);
					}
				}
			}
		}

		/// <summary>
		/// Sets state to Disconnecting, which makes the in-memory Download and Upload refuse new
		/// work. It then calls native Abort with IntPtr.Zero instead of a specific transfer handle.
		/// </summary>
		public void AbortAll()
		{
			lock (this)
			{
				state = ConnectionState.Disconnecting;

				if (context != IntPtr.Zero)
				{
					SftpNativeAPI.Abort(context, IntPtr.Zero);
				}
			}
		}

		/// <summary>
		/// Returns FAIL_ALREADY_CONNECTED while a context exists and FAIL_OUT_OF_MEMORY when none
		/// could be created. A negative native status is returned as a CompletionCode, and SUCCESS
		/// otherwise.
		/// </summary>
		public CompletionCode Connect()
		{
			lock (this)
			{
				if (context != IntPtr.Zero)
				{
					return CompletionCode.FAIL_ALREADY_CONNECTED;
				}

				// lock(instances) is held from CreateContext until the next free slot is chosen,
				// so two concurrent Connect calls cannot both be given the same freeHandle.
				lock (instances)
				{
					context = SftpNativeAPI.CreateContext((ushort) freeHandle, callback);

					if (context == IntPtr.Zero)
					{
						return CompletionCode.FAIL_OUT_OF_MEMORY;
					}

					// The buffer size must be set on the context before the native Connect call.
					SftpNativeAPI.SetTransferBufferSize(context, TransferBufferSize);

					// Connect has to be synchronous because all our callbacks are called from a
					// different thread && all response callbacks must have a chance to set
					// sshFingerPrint && sslCertificateHash.
					short statusCode = SftpNativeAPI.Connect(context);
					// On failure the context is released and reset to IntPtr.Zero, so the client
					// stays unregistered and a later Connect can try again.
					if (statusCode < 0)
					{
						SftpNativeAPI.Release(context);
						context = IntPtr.Zero;
						return (CompletionCode) statusCode;
					}

					// The slot is claimed only after a successful connect, and then the next free
					// slot is found. For example, [A, null] with freeHandle 1 becomes [A, B];
					// IndexOf(null) is then -1, so the list grows to [A, B, null] and freeHandle
					// becomes 2.
					instances[freeHandle] = this;

					freeHandle = instances.IndexOf(null);
					if (freeHandle < 0)
					{
						freeHandle = instances.Count;
						instances.Add(null);
					}

					// Applies a value that may have been set while disconnected.
					SftpNativeAPI.SetShowHidden(context, (byte)(isShowingHiddenFiles ? 1 : 0));
				}
			}

			return CompletionCode.SUCCESS;
		}

		/// <summary>
		/// Copies the remotePath on the server to the
		/// remoteDestinationDirectoryPath on the server.
		///
		/// Path needs to have real case info. Use List to list content of
		/// directories; items returned by that call have the correct case.
		/// </summary>
		public IntPtr Copy(
			string remotePath,
			string remoteDestinationDirectoryPath,
			TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
		{
			lock (this)
			{
				if (context != IntPtr.Zero)
				{
					// Each path is queued on the context with AddItem before the operation call,
					// which starts a transfer over the queued items. Remote sources here use flag
					// 1; Upload passes 0 for local paths.
					IntPtr utf8SourceDirectoryItemPath = IxdaZoHelper.NativeUtf8FromString(remotePath);
					SftpNativeAPI.AddItem(context, utf8SourceDirectoryItemPath, 1);
					IxdaZoHelper.FreeNativeUtf8(utf8SourceDirectoryItemPath);

					IntPtr utf8DestinationDirectoryPath = IxdaZoHelper.NativeUtf8FromString(remoteDestinationDirectoryPath);
					IntPtr transfer = SftpNativeAPI.Copy(context, utf8DestinationDirectoryPath, (byte) transferMode);
					// Yields IntPtr.Zero when native Copy returned no transfer. Callers therefore
					// see the same value for a failed start as for a missing context.
					IntPtr transferId = AddProgressTransfer(transfer);
					IxdaZoHelper.FreeNativeUtf8(utf8DestinationDirectoryPath);

					return transferId;
				}
			}

			return IntPtr.Zero;
		}

		public IntPtr Copy(
			string[] remotePaths,
			string remoteDestinationDirectoryPath,
			TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
		{
			lock (this)
			{
				if (context != IntPtr.Zero)
				{
					// An empty array still reaches native Copy, with no items queued.
					foreach (string sourceDirectoryItemPath in remotePaths)
					{
						IntPtr utf8SourceDirectoryItemPath = IxdaZoHelper.NativeUtf8FromString(sourceDirectoryItemPath);
						IntPtr item = SftpNativeAPI.AddItem(context, utf8SourceDirectoryItemPath, 1);
						IxdaZoHelper.FreeNativeUtf8(utf8SourceDirectoryItemPath);
					}

					IntPtr utf8DestinationDirectoryPath = IxdaZoHelper.NativeUtf8FromString(remoteDestinationDirectoryPath);
					IntPtr transfer = SftpNativeAPI.Copy(context, utf8DestinationDirectoryPath, (byte) transferMode);
					IntPtr transferId = AddProgressTransfer(transfer);
					IxdaZoHelper.FreeNativeUtf8(utf8DestinationDirectoryPath);

					return transferId;
				}
			}

			return IntPtr.Zero;
		}

		/// <summary>
		/// Follows the same queue-then-start pattern as Copy, and the native Delete call takes no
		/// destination.
		/// </summary>
		public IntPtr Delete(string remotePath)
		{
			lock (this)
			{
				if (context != IntPtr.Zero)
				{
					IntPtr remotePathNative = IxdaZoHelper.NativeUtf8FromString(remotePath);
					SftpNativeAPI.AddItem(context, remotePathNative, 1);
					IxdaZoHelper.FreeNativeUtf8(remotePathNative);

					IntPtr transfer = SftpNativeAPI.Delete(context);
					return AddProgressTransfer(transfer);
				}
			}

			return IntPtr.Zero;
		}

		public IntPtr Delete(string[] remotePaths)
		{
			lock (this)
			{
				if (context != IntPtr.Zero)
				{
					foreach (string remotePath in remotePaths)
					{
						IntPtr remotePathNative = IxdaZoHelper.NativeUtf8FromString(remotePath);
						IntPtr item = SftpNativeAPI.AddItem(context, remotePathNative, 1);
						IxdaZoHelper.FreeNativeUtf8(remotePathNative);
					}

					IntPtr transfer = SftpNativeAPI.Delete(context);
					return AddProgressTransfer(transfer);
				}
			}

			return IntPtr.Zero;
		}

		/// <summary>
		/// Only asks the native side to disconnect. The context stays set until the disconnection
		/// callback runs OnDisconnected, which releases it.
		/// </summary>
		public void Disconnect()
		{
			lock (this)
			{
				state = ConnectionState.Disconnecting;

				if (context != IntPtr.Zero)
				{
					SftpNativeAPI.Disconnect(context);
				}
			}
		}

		/// <summary>
		/// Downloads a file from remotePath to the given array.
		/// </summary>
		public IntPtr Download(string remotePath, byte[] data)
		{
			lock (this)
			{
				// Unlike the path-based overloads, this one also refuses while state is
				// Disconnecting.
				if ((context != IntPtr.Zero) && (state != ConnectionState.Disconnecting))
				{
					IntPtr utf8RemotePath = IxdaZoHelper.NativeUtf8FromString(remotePath);

					// The array is pinned so the garbage collector cannot move it while native
					// code writes into it. The pinned address keys bufferHandles, and
					// OnTransferCompleted frees the handle once the result's Buffer matches it.
					GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
					IntPtr buffer = Marshal.UnsafeAddrOfPinnedArrayElement(data, 0);
					// Because the address is the key, an array still used by an unfinished memory
					// transfer cannot be passed again: Dictionary.Add would throw.
					bufferHandles.Add(buffer, handle);

					IntPtr transfer = SftpNativeAPI.GetToMem(context, buffer, (uint) data.Length, utf8RemotePath);
					IntPtr transferId = AddProgressTransfer(transfer);
					IxdaZoHelper.FreeNativeUtf8(utf8RemotePath);

					return transferId;
				}
			}

			return IntPtr.Zero;
		}

		public IntPtr Download(
			string remotePath,
			string destinationDirectoryPath,
			TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
		{
			lock (this)
			{
				if (context != IntPtr.Zero)
				{
					IntPtr utf8RemotePath = IxdaZoHelper.NativeUtf8FromString(remotePath);
					SftpNativeAPI.AddItem(context, utf8RemotePath, 1);
					IxdaZoHelper.FreeNativeUtf8(utf8RemotePath);

					IntPtr utf8DestinationDirectoryPath = IxdaZoHelper.NativeUtf8FromString(destinationDirectoryPath);
					// Native Get downloads the queued remote items into the local destination
					// directory.
					IntPtr transfer = SftpNativeAPI.Get(context, utf8DestinationDirectoryPath, (byte) transferMode);
					IntPtr transferId = AddProgressTransfer(transfer);
					IxdaZoHelper.FreeNativeUtf8(utf8DestinationDirectoryPath);

					return transferId;
				}
			}

			return IntPtr.Zero;
		}

		public IntPtr Download(
			string[] remotePaths,
			string destinationDirectoryPath,
			TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
		{
			lock (this)
			{
				if (context != IntPtr.Zero)
				{
					foreach (string remotePath in remotePaths)
					{
						IntPtr utf8RemotePath = IxdaZoHelper.NativeUtf8FromString(remotePath);
						IntPtr item = SftpNativeAPI.AddItem(context, utf8RemotePath, 1);
						IxdaZoHelper.FreeNativeUtf8(utf8RemotePath);
					}

					IntPtr utf8DestinationDirectoryPath = IxdaZoHelper.NativeUtf8FromString(destinationDirectoryPath);
					IntPtr transfer = SftpNativeAPI.Get(context, utf8DestinationDirectoryPath, (byte) transferMode);
					IntPtr transferId = AddProgressTransfer(transfer);
					IxdaZoHelper.FreeNativeUtf8(utf8DestinationDirectoryPath);

					return transferId;
				}
			}

			return IntPtr.Zero;
		}

		/// <summary>
		/// Removes and returns only the result with this id. Returns null if the transfer has not
		/// completed or was already collected, and applies the same bookkeeping cleanup as
		/// CompletedTransfers.
		/// </summary>
		public IIxdaZoResult GetCompletedTransfer(IntPtr transferId)
		{
			lock (this)
			{
				int count = completedTransfers.Count;
				for (int i = 0; i < count; i++)
				{
					var item = (SftpResult) completedTransfers[i];
					if (item.Id == transferId)
					{
						completedTransfers.RemoveAt(i);

						IntPtr transferHandle;
						if (idTransferMap.TryGetValue(transferId, out transferHandle))
						{
							bool removed = inProgressTransfers.Remove(transferHandle);

							if (!item.IsResumable)
							{
								idTransferMap.Remove(transferId);
							}
						}

						return item;
					}
				}
			}

			return null;
		}

		public IIxdaZoResult[] GetCompletedTransfers()
		{
			// Goes through the draining CompletedTransfers getter, so every waiting result is
			// consumed.
			var arr = CompletedTransfers;

			if (arr != null)
			{
				return arr.OfType<IIxdaZoResult>().ToArray();
			}

			return new IIxdaZoResult[]{};
		}

		/// <summary>
		/// Queries the directory contents at path.
		/// </summary>
		public IntPtr List(string path)
		{
			lock (this)
			{
				if (context != IntPtr.Zero)
				{
					IntPtr utf8Path = IxdaZoHelper.NativeUtf8FromString(path);

					// The listing comes back as a transfer like any other operation, so its
					// outcome arrives through the completion callback.
					IntPtr transfer = SftpNativeAPI.QueryList(context, utf8Path);
					IntPtr transferId = AddProgressTransfer(transfer);
					IxdaZoHelper.FreeNativeUtf8(utf8Path);

					return transferId;
				}
			}

			return IntPtr.Zero;
		}

		/// <summary>
		/// Moves the remotePath to the remoteDestinationDirectoryPath on the server.
		///
		/// Path needs to have real case info. Use List to list content of
		/// directories; items returned by that call have the correct case.
		/// </summary>
		public IntPtr Move(
			string remotePath,
			string remoteDestinationDirectoryPath,
			TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
		{
			lock (this)
			{
				if (context != IntPtr.Zero)
				{
					IntPtr remotePathNative = IxdaZoHelper.NativeUtf8FromString(remotePath);
					SftpNativeAPI.AddItem(context, remotePathNative, 1);
					IxdaZoHelper.FreeNativeUtf8(remotePathNative);

					IntPtr remoteDestinationDirectoryPathNative = IxdaZoHelper.NativeUtf8FromString(remoteDestinationDirectoryPath);
					// Queued items are moved into the destination directory by native Move.
					IntPtr transfer = SftpNativeAPI.Move(
						context,
						remoteDestinationDirectoryPathNative,
						(byte) transferMode);
					IntPtr transferId = AddProgressTransfer(transfer);
					IxdaZoHelper.FreeNativeUtf8(remoteDestinationDirectoryPathNative);

					return transferId;
				}
			}

			return IntPtr.Zero;
		}

		public IntPtr Move(
			string[] remotePaths,
			string remoteDestinationDirectoryPath,
			TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
		{
			lock (this)
			{
				if (context != IntPtr.Zero)
				{
					foreach (var remotePath in remotePaths)
					{
						IntPtr remotePathNative = IxdaZoHelper.NativeUtf8FromString(remotePath);
						SftpNativeAPI.AddItem(context, remotePathNative, 1);
						IxdaZoHelper.FreeNativeUtf8(remotePathNative);
					}

					IntPtr remoteDestinationDirectoryPathNative = IxdaZoHelper.NativeUtf8FromString(remoteDestinationDirectoryPath);
					IntPtr transfer = SftpNativeAPI.Move(context, remoteDestinationDirectoryPathNative, (byte) transferMode);
					IntPtr transferId = AddProgressTransfer(transfer);
					IxdaZoHelper.FreeNativeUtf8(remoteDestinationDirectoryPathNative);

					return transferId;
				}
			}

			return IntPtr.Zero;
		}

		/// <summary>
		/// Creates a new directory on the server at path.
		/// </summary>
		public IntPtr NewDir(string path)
		{
			lock (this)
			{
				if (context != IntPtr.Zero)
				{
					IntPtr utf8Path = IxdaZoHelper.NativeUtf8FromString(path);

					// Even a single directory creation is tracked as a transfer with its own id.
					IntPtr transfer = SftpNativeAPI.NewDir(context, utf8Path);
					IntPtr transferId = AddProgressTransfer(transfer);
					IxdaZoHelper.FreeNativeUtf8(utf8Path);

					return transferId;
				}
			}

			return IntPtr.Zero;
		}

		public void PauseTransfer(IntPtr transferId)
		{
			lock (this)
			{
				if (context != IntPtr.Zero)
				{
					IntPtr transferHandle;
					if (idTransferMap.TryGetValue(transferId, out transferHandle))
					{
						// Pausing keeps the id mapping, so UnpauseTransfer or the Resume methods
						// can find the handle again.
						IntPtr status = SftpNativeAPI.PauseTransfer(context, transferHandle);
					}
				}
			}
		}

		/// <summary>
		/// Returns the same TransferProgress instance that OnProgress and OnTransferCompleted
		/// update, so later reads of it reflect new values. Returns null for unknown or already
		/// collected ids.
		/// </summary>
		public ITransferProgress PeekTransferProgress(IntPtr transferId)
		{
			lock (this)
			{
				IntPtr transferHandle;
				TransferProgress progress;
				if (idTransferMap.TryGetValue(transferId, out transferHandle) && inProgressTransfers.TryGetValue(transferHandle, out progress))
				{
					return progress;
				}
			}

			return null;
		}

		public IntPtr Rename(string path, string newName, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
		{
			lock (this)
			{
				if (context != IntPtr.Zero)
				{
					IntPtr utf8Path = IxdaZoHelper.NativeUtf8FromString(path);
					IntPtr utf8NewName = IxdaZoHelper.NativeUtf8FromString(newName);

					// Both native strings stay alive until after the native call and registration,
					// and are freed together.
					IntPtr transfer = SftpNativeAPI.Rename(context, utf8Path, utf8NewName, (byte) transferMode);
					IntPtr transferId = AddProgressTransfer(transfer);

					IxdaZoHelper.FreeNativeUtf8(utf8Path);
					IxdaZoHelper.FreeNativeUtf8(utf8NewName);

					return transferId;
				}
			}

			return IntPtr.Zero;
		}

		public IntPtr Resume(IntPtr transferId, string[] overwritePaths)
		{
			lock (this)
			{
				if (context != IntPtr.Zero)
				{
					IntPtr transferHandle;
					if (idTransferMap.TryGetValue(transferId, out transferHandle))
					{
						// The overwrite paths are queued with flag 0 when the stored transfer's
						// item type equals 6, and with flag 1 otherwise.
						byte isSource = (byte)(SftpNativeAPI.GetTransferItemType(transferHandle) == 6 ? 0 : 1);

						foreach (var path in overwritePaths)
						{
							IntPtr utf8Path = IxdaZoHelper.NativeUtf8FromString(path);
							IntPtr item = SftpNativeAPI.AddItem(context, utf8Path, isSource);
							IxdaZoHelper.FreeNativeUtf8(utf8Path);
						}

						// Starts a new native transfer from the stored one. The id returned is the
						// tag of that new handle, registered again through AddProgressTransfer.
						transferHandle = SftpNativeAPI.Resume(context, transferHandle, 0);
						transferId = AddProgressTransfer(transferHandle);

						return transferId;
					}
				}
			}

			return IntPtr.Zero;
		}

		public IntPtr ResumeOverwriteAll(IntPtr transferId)
		{
			lock (this)
			{
				if (context != IntPtr.Zero)
				{
					IntPtr transferHandle;
					if (idTransferMap.TryGetValue(transferId, out transferHandle))
					{
						// Passes 1 as the last Resume argument, where Resume and ResumeSkipAll
						// pass 0; no items are queued first.
						transferHandle = SftpNativeAPI.Resume(context, transferHandle, 1);
						transferId = AddProgressTransfer(transferHandle);
						return transferId;
					}
				}
			}

			return IntPtr.Zero;
		}

		public IntPtr ResumeSkipAll(IntPtr transferId)
		{
			lock (this)
			{
				IntPtr transferHandle;
				if (context != IntPtr.Zero && idTransferMap.TryGetValue(transferId, out transferHandle))
				{
					// Same native call and flag as Resume, but without queuing any overwrite
					// paths.
					transferHandle = SftpNativeAPI.Resume(context, transferHandle, 0);
					transferId = AddProgressTransfer(transferHandle);
					return transferId;
				}
			}

			return IntPtr.Zero;
		}

		public void UnpauseTransfer(IntPtr transferId)
		{
			lock (this)
			{
				IntPtr transferHandle;
				if (context != IntPtr.Zero && idTransferMap.TryGetValue(transferId, out transferHandle))
				{
					// Needs both a context and a known id; otherwise nothing happens.
					IntPtr status = SftpNativeAPI.UnpauseTransfer(context, transferHandle);
				}
			}
		}

		/// <summary>
		/// Uploads the array to remotePath.
		/// </summary>
		public IntPtr Upload(byte[] data, string remotePath)
		{
			lock (this)
			{
				// Like the in-memory Download, this refuses while Disconnecting, and the pinned
				// buffer is freed in OnTransferCompleted.
				if (context != IntPtr.Zero && state != ConnectionState.Disconnecting)
				{
					IntPtr utf8RemotePath = IxdaZoHelper.NativeUtf8FromString(remotePath);

					GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
					IntPtr buffer = Marshal.UnsafeAddrOfPinnedArrayElement(data, 0);
					bufferHandles.Add(buffer, handle);

					IntPtr transfer = SftpNativeAPI.PutFromMem(
						context,
						utf8RemotePath,
						buffer,
						(uint) data.Length);
					IntPtr transferId = AddProgressTransfer(transfer);
					IxdaZoHelper.FreeNativeUtf8(utf8RemotePath);

					return transferId;
				}
			}

			return IntPtr.Zero;
		}

		public IntPtr Upload(
			string path,
			string remoteDestinationDirectoryPath,
			TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
		{
			lock (this)
			{
				if (context != IntPtr.Zero)
				{
					IntPtr localPathNative = IxdaZoHelper.NativeUtf8FromString(path);
					// Local source paths are queued with flag 0, where the remote-source
					// operations use 1.
					SftpNativeAPI.AddItem(context, localPathNative, 0);
					IxdaZoHelper.FreeNativeUtf8(localPathNative);

					var remoteDestinationDirectoryPathNative = IxdaZoHelper.NativeUtf8FromString(remoteDestinationDirectoryPath);
					IntPtr transfer = SftpNativeAPI.Put(context, remoteDestinationDirectoryPathNative, (byte) transferMode);
					IntPtr transferId = AddProgressTransfer(transfer);
					IxdaZoHelper.FreeNativeUtf8(remoteDestinationDirectoryPathNative);

					return transferId;
				}
			}

			return IntPtr.Zero;
		}

		public IntPtr Upload(
			string[] paths,
			string remoteDestinationDirectoryPath,
			TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
		{
			lock (this)
			{
				if (context != IntPtr.Zero)
				{
					foreach (string path in paths)
					{
						IntPtr localPathNative = IxdaZoHelper.NativeUtf8FromString(path);
						SftpNativeAPI.AddItem(context, localPathNative, 0);
						IxdaZoHelper.FreeNativeUtf8(localPathNative);
					}

					IntPtr remoteDestinationDirectoryPathNative = IxdaZoHelper.NativeUtf8FromString(remoteDestinationDirectoryPath);
					// Native Put uploads every queued local item into the remote destination
					// directory.
					IntPtr transfer = SftpNativeAPI.Put(context, remoteDestinationDirectoryPathNative, (byte) transferMode);
					IntPtr transferId = AddProgressTransfer(transfer);
					IxdaZoHelper.FreeNativeUtf8(remoteDestinationDirectoryPathNative);

					return transferId;
				}
			}

			return IntPtr.Zero;
		}

		#endregion Public methods

		/// <summary>
		/// Runs on the native callback thread. The handle selects the client from the registry, and
		/// p holds either a small id, a result code or a pointer to an argument struct, depending
		/// on method. Exceptions thrown by handlers are caught and recorded, so none reach native
		/// code, and unhandled methods return 0.
		/// </summary>
		static long OnCallbackFromNative(ushort handle, ushort method, long p)
		{
			SftpClient client;
			lock (instances)
			{
				client = (SftpClient) instances[handle];
			}

			try
			{
				switch ((MethodId) method)
				{
					case MethodId.CALLBACK_NEED_STRING:
						// The returned pointer is a fresh native string; CALLBACK_RELEASE_STRING
						// frees such pointers with Marshal.FreeHGlobal.
						return (long) client.OnNeedString((ushort) p);

					case MethodId.CALLBACK_RELEASE_STRING:
						client.OnReleaseString((IntPtr) p);
						return 0;

					case MethodId.CALLBACK_NEED_VALUE:
						return client.OnNeedValue((ushort) p);

					case MethodId.CALLBACK_RESULT:
						// The last reported result code is kept and exposed through
						// DisconnectionReason.
						client.disconnectionReason = (CompletionCode) p;
						return 0;

					case MethodId.CALLBACK_DISCONNECTED:
						client.OnDisconnected();
						return 0;

					case MethodId.CALLBACK_LOG:
					{
						// The argument struct is copied out of native memory before its fields are
						// used.
						var args = (CallbackArgsLog) Marshal.PtrToStructure((IntPtr) p, typeof(CallbackArgsLog));
						client.OnLog(args.Type, args.Text);
						return 0;
					}

					case MethodId.CALLBACK_FILE_EXISTS:
						return client.OnFileExists((IntPtr) p);

					case MethodId.CALLBACK_SSH_SERVER_AUTHENTICATION:
					{
						var args = (CallbackArgsSshServerAuthentication) Marshal.PtrToStructure((IntPtr) p, typeof(CallbackArgsSshServerAuthentication));
						return client.OnSshServerAuthentication(args.Code, args.FingerPrint);
					}

					case MethodId.CALLBACK_SSL_CERTIFICATE_VERIFY:
					{
						var args = (CallbackArgsSslCertificateVerify) Marshal.PtrToStructure((IntPtr) p, typeof(CallbackArgsSslCertificateVerify));
						return client.OnSslCertificateVerify(args.Reason, args.CertificateDer, (int) args.Size);
					}

					case MethodId.CALLBACK_CONNECTED:
						client.OnConnected();
						return 0;

					case MethodId.CALLBACK_TRANSFER_COMPLETED:
						client.OnTransferCompleted((IntPtr) p);
						return 0;

					case MethodId.CALLBACK_PROGRESS_2:
					{
						var args = (CallbackArgsProgress2) Marshal.PtrToStructure((IntPtr) p, typeof(CallbackArgsProgress2));
						// The struct carries the native transfer handle, which OnProgress uses as
						// the key of inProgressTransfers.
						client.OnProgress(args.Transfer, args.Progress, args.Size, args.Index);
						return 0;
					}

					default:
						break;
				}
			}
			catch (Exception e)
			{
				// Keeps only the first error, and the callback still returns 0.
				client.RecordCallbackException(e);
			}

			return 0;
		}

		/// <summary>
		/// Queued from OnDisconnected, so the context is released on a thread-pool thread rather
		/// than inside the callback that reports the disconnection.
		/// </summary>
		static void ReleaseContext(object info)
		{
			SftpNativeAPI.Release((IntPtr) info);
		}

		/// <summary>
		/// Callers hold lock(this). A zero handle records nothing and yields IntPtr.Zero. Otherwise
		/// the handle gets a fresh progress entry and the transfer's tag is returned as the id.
		/// </summary>
		IntPtr AddProgressTransfer(IntPtr transfer)
		{
			if (transfer != IntPtr.Zero)
			{
				inProgressTransfers.Add(transfer, new TransferProgress());

				IntPtr transferId = SftpNativeAPI.GetTransferTag(transfer);
				try
				{
					// When the tag is already mapped, the existing mapping is kept, and the new
					// handle is reachable only through inProgressTransfers and callbacks.
					idTransferMap.Add(transferId, transfer);
				}
				catch (ArgumentException)
				{
					// SFTPNetLib transfer ids are defined by the client. A client may use more than one
					// time the same id. This forces SFTPNetLib transfer ids to be unique within the same
					// client instance.
				}

				return transferId;
			}

			return IntPtr.Zero;
		}

		/// <summary>
		/// Raised on the callback thread with null event args.
		/// </summary>
		void OnConnected()
		{
			state = ConnectionState.Connected;

			Connected?.Invoke(this, null);
		}

		void OnDisconnected()
		{
			lock (this)
			{
				// The current context is handed to the thread pool before the field is cleared,
				// and the cached secrets are dropped so the next connection asks for them again.
				bool status = ThreadPool.QueueUserWorkItem(ReleaseContext, context);
				context = IntPtr.Zero;
				state = ConnectionState.Disconnected;
				cachedPassword = null;
				cachedProxyPassword = null;
				cachedSshKeyPassword = null;
			}

			// Raised outside lock(this), so handlers can call back into this client.
			Disconnected?.Invoke(this, null);

			lock (instances)
			{
				// Needs to be the last thing after callback to be handled
				int inx = instances.IndexOf(this);
				instances[inx] = null;
				freeHandle = instances.IndexOf(null);
			}
		}

		/// <summary>
		/// Converts the native name and returns the handler's answer as a ushort; with no handler
		/// it returns 3.
		/// </summary>
		ushort OnFileExists(IntPtr utf8FileName)
		{
			if (FileExist != null)
			{
				string remotePath = IxdaZoHelper.StringFromNativeUtf8(utf8FileName);
				return (ushort) FileExist(this, remotePath);
			}

			return 3;
		}

		void OnLog(ushort logType, IntPtr utf8Text)
		{
			if (Log != null)
			{
				string text = IxdaZoHelper.StringFromNativeUtf8(utf8Text);
				Log(this, (LogType) logType, text);
			}
		}

		/// <summary>
		/// Each request allocates a new native string. Unknown ids yield IntPtr.Zero. For the three
		/// secrets the order is property, then cached value, then the matching event, and an
		/// event's answer is cached for the rest of the connection.
		/// </summary>
		IntPtr OnNeedString(ushort stringId)
		{
			switch ((StringId) stringId)
			{
				case StringId.ID_STRING_USER:
					return IxdaZoHelper.NativeUtf8FromString(User);

				case StringId.ID_STRING_HOST:
					return IxdaZoHelper.NativeUtf8FromString(Host);

				case StringId.ID_STRING_PASSWORD:
				{
					SecretString password = Password;

					if (password == null)
					{
						password = cachedPassword;
					}

					if (password == null)
					{
						if (NeedPassword != null)
						{
							password = NeedPassword(this);
							cachedPassword = password;
						}
					}

					return password.Get();
				}

				case StringId.ID_STRING_PROXY_HOST:
					return IxdaZoHelper.NativeUtf8FromString(ProxyHost);

				case StringId.ID_STRING_PROXY_USER:
					return IxdaZoHelper.NativeUtf8FromString(ProxyUser);

				case StringId.ID_STRING_PROXY_PASSWORD:
				{
					SecretString proxyPassword = ProxyPassword;

					if (proxyPassword == null)
					{
						proxyPassword = cachedProxyPassword;
					}

					if (proxyPassword == null)
					{
						if (NeedProxyPassword != null)
						{
							proxyPassword = NeedProxyPassword(this);
							cachedProxyPassword = proxyPassword;
						}
					}

					return proxyPassword.Get();
				}

				case StringId.ID_STRING_SSH_KEY_TEXT:
					return IxdaZoHelper.NativeUtf8FromString(SshKeyData);

				case StringId.ID_STRING_SSH_KEY_PATH:
					return IxdaZoHelper.NativeUtf8FromString(SshKeyPath);

				case StringId.ID_STRING_SSH_KEY_PASSWORD:
				{
					SecretString keyPassword = SshKeyPassword;

					if (keyPassword == null)
					{
						keyPassword = cachedSshKeyPassword;
					}

					if (keyPassword == null)
					{
						if (NeedKeyPassword != null)
						{
							keyPassword = NeedKeyPassword(this);
							cachedSshKeyPassword = keyPassword;
						}
					}

					return keyPassword.Get();
				}

				case StringId.ID_STRING_SSH_KNOWNHOSTS_PATH:
					// Both known-hosts paths come from static members of IxdaZo rather than from
					// this instance.
					return IxdaZoHelper.NativeUtf8FromString(IxdaZo.SshKnownHostsPath);

				case StringId.ID_STRING_SSL_CERTIFICATE_KNOWNHOSTS_PATH:
					return IxdaZoHelper.NativeUtf8FromString(IxdaZo.SslCertificateKnownHostsPath);

				default:
					break;
			}

			return IntPtr.Zero;
		}

		/// <summary>
		/// Enums are returned as their integer values and UseAgent as 1 or 0; unknown ids yield 0.
		/// </summary>
		long OnNeedValue(ushort valueId)
		{
			switch ((ValueId) valueId)
			{
				case ValueId.ID_VALUE_PORT:
					return Port;

				case ValueId.ID_VALUE_PROXY_PORT:
					return ProxyPort;

				case ValueId.ID_VALUE_PROXY_TYPE:
					return (int) ProxyType;

				case ValueId.ID_VALUE_PROXY_RESOLVE_HINT:
					return (int) ProxyResolveHint;

				case ValueId.ID_VALUE_VERBOSE_LEVEL:
					return VerboseLevel;

				case ValueId.ID_VALUE_USE_AGENT:
					return UseAgent ? 1 : 0;

				default:
					break;
			}

			return 0;
		}

		/// <summary>
		/// Updates the tracked entry under the lock, then raises Progress outside it with the
		/// transfer's tag rather than its handle. The event is raised even when the transfer is no
		/// longer tracked.
		/// </summary>
		void OnProgress(IntPtr transfer, ulong progress, ulong size, ushort index)
		{
			lock (this)
			{
				TransferProgress transferProgress;
				if (inProgressTransfers.TryGetValue(transfer, out transferProgress))
				{
					transferProgress.Progress = (long) progress;
					transferProgress.Size = (long) size;
				}
			}

			Progress?.Invoke(this, SftpNativeAPI.GetTransferTag(transfer), progress, size);
		}

		void OnReleaseString(IntPtr str)
		{
			Marshal.FreeHGlobal(str);
		}

		/// <summary>
		/// Once a fingerprint is stored, later calls skip the event and return 5 on a match, using
		/// string.Compare under the current culture, or 4 otherwise. With no handler it returns 4.
		/// The event runs while lock(this) is held.
		/// </summary>
		short OnSshServerAuthentication(ushort code, IntPtr utf8FingerPrint)
		{
			lock (this)
			{
				string fingerPrint = IxdaZoHelper.StringFromNativeUtf8(utf8FingerPrint);

				if (sshFingerPrint != null)
				{
					return string.Compare(fingerPrint, sshFingerPrint) == 0 ? (short) 5 : (short) 4;
				}

				if (SshServerAuthentication != null)
				{
					var response = SshServerAuthentication(this, (SshServerAuthenticationCode) code, fingerPrint);
					// Any answer other than SSH_DENY stores the fingerprint for the rest of this
					// client's life; OnDisconnected does not clear it.
					if (response != SshServerAuthenticationResponse.SSH_DENY)
					{
						sshFingerPrint = fingerPrint;
					}
					return (short) response;
				}
			}

			return 4;
		}

		long OnSslCertificateVerify(ushort reason, IntPtr certificateDer, int certificateSize)
		{
			lock (this)
			{
				// The DER bytes are copied into a managed array before an X509Certificate is built
				// from them.
				var managedCertDer = new byte[certificateSize];
				Marshal.Copy(certificateDer, managedCertDer, 0, certificateSize);

				var certificate = new X509Certificate(managedCertDer);

				if (sslCertificateHash != null)
				{
					// A stored hash skips the event: 5 on a match, 4 otherwise, and 4 as well when
					// no handler exists.
					return string.Compare(certificate.GetCertHashString(), sslCertificateHash) == 0 ? (long) 5 : (long) 4;
				}

				if (SslCertificateVerify != null)
				{
					var response = SslCertificateVerify(this, (SslCertificateVerifyCode) reason, certificate);

					if (response == SslCertificateVerifyResponse.SSL_CERTIFICATE_ONE_TIME)
					{
						sslCertificateHash = certificate.GetCertHashString();
					}

					// The handler's answer goes through short on its way to the long return type.
					return (short) response;
				}
			}

			return 4;
		}

		void OnTransferCompleted(IntPtr transfer)
		{
			lock (this)
			{
				// The result is queued first so it is ready to collect when the event fires. Final
				// Size and Progress are read from native code rather than taken from the last
				// progress callback.
				var result = new SftpResult(transfer);
				completedTransfers.Add(result);

				TransferProgress transferProgress;
				if (inProgressTransfers.TryGetValue(transfer, out transferProgress))
				{
					transferProgress.Completed = true;
					transferProgress.Size = SftpNativeAPI.GetTransferSize(transfer);
					transferProgress.Progress = SftpNativeAPI.GetTransferProgress(transfer);
				}

				// Unpin memory
				IntPtr buffer = result.Buffer;

				// Only in-memory transfers have a pinned buffer. The handle is freed and forgotten
				// once the result's buffer address matches a key.
				if (buffer != IntPtr.Zero)
				{
					GCHandle handle;
					if (bufferHandles.TryGetValue(buffer, out handle))
					{
						handle.Free();
						bool removed = bufferHandles.Remove(buffer);
					}
				}
			}

			// Raised outside the lock with no transfer identified, so listeners collect results
			// through CompletedTransfers or GetCompletedTransfer.
			Completed?.Invoke(this, null);
		}

		void RecordCallbackException(Exception e)
		{
			// Not locked; only the first recorded exception is kept.
			if (callbackException == null)
			{
				callbackException = e;
			}
		}

		// Class that represents the progress of a transfer
		public class TransferProgress : ITransferProgress
		{
			public TransferProgress()
			{
			}

			/// <summary>
			/// Set by OnTransferCompleted, at which point Progress and Size hold the values read
			/// from native code at completion.
			/// </summary>
			public bool Completed { get; set; }

			public long Progress { get; set; }

			public long Size { get; set; }
		}
	}
}
