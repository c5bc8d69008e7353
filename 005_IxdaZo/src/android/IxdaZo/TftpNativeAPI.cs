/*
 * Declares the entry points of the native IxdaZo library, all with the cdecl calling convention,
 * that drive TFTP sessions and read back their transfers. A context pointer from CreateContext is
 * the handle for Connect, Disconnect, AddItem, Get, Put, Abort and Release. Get and Put return a
 * transfer pointer that the TransferContext functions query. Per-item data in a transfer is read
 * through a cursor that SeekFirstTransferItem resets and SeekNextTransferItem advances. TftpResult
 * reads the transfer and then passes it to ReleaseTransfer.
 */
using System;
using System.Runtime.InteropServices;

namespace IxdaZo
{
	internal class TftpNativeAPI
	{
		/// <summary>
		/// Struct laid out sequentially, so field order and types here must match the native record
		/// exactly; each string field is a native pointer paired with a short length, and ListItem
		/// treats any nonzero IsDirectory as true.
		/// </summary>
		public struct Item
		{
			public IntPtr FileName;
			public IntPtr DisplayName;
			public IntPtr LastModified;

			public long FileSize;

			public short FileNameLength;
			public short DisplayNameLength;
			public short LastModifiedLength;

			public byte IsDirectory;
		}

		/// <summary>
		/// Takes both the owning context and the transfer, unlike TerminateTransfer, which takes
		/// only the transfer.
		/// </summary>
		[DllImport("IxdaZo", EntryPoint = "TftpAbort", CallingConvention = CallingConvention.Cdecl)]
		public static extern void Abort(IntPtr context, IntPtr transfer);

		[DllImport("IxdaZo", EntryPoint = "TftpConnect", CallingConvention = CallingConvention.Cdecl)]
		public static extern short Connect(IntPtr context);

		[DllImport("IxdaZo", EntryPoint = "TftpDisconnect", CallingConvention = CallingConvention.Cdecl)]
		public static extern void Disconnect(IntPtr context);

		[DllImport("IxdaZo", EntryPoint = "TftpRelease", CallingConvention = CallingConvention.Cdecl)]
		public static extern void Release(IntPtr context);

		/// <summary>
		/// Path arguments are native pointers, so the caller must marshal the strings and keep that
		/// memory valid for the call.
		/// </summary>
		[DllImport("IxdaZo", EntryPoint = "TftpAddItem", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr AddItem(IntPtr context, IntPtr sourcePath, byte isRemote);

		/// <summary>
		/// The returned transfer pointer is what TftpResult wraps; TftpResult treats IntPtr.Zero as
		/// a failed command.
		/// </summary>
		[DllImport("IxdaZo", EntryPoint = "TftpGet", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr Get(IntPtr context, IntPtr destinationDir, byte mode);

		[DllImport("IxdaZo", EntryPoint = "TftpPut", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr Put(IntPtr context, IntPtr destinationDir, byte mode);

		/// <summary>
		/// The delegate is passed to native code as a function pointer; if the native side keeps
		/// it, managed code must keep the delegate referenced for as long as it may be invoked.
		/// </summary>
		[DllImport("IxdaZo", EntryPoint = "TftpNew", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr CreateContext(ushort handle, CallbackFromNative callback);

		[DllImport("IxdaZo", EntryPoint = "TransferContextGetProgress", CallingConvention = CallingConvention.Cdecl)]
		public static extern long GetTransferProgress(IntPtr transfer);

		[DllImport("IxdaZo", EntryPoint = "TransferContextGetResult", CallingConvention = CallingConvention.Cdecl)]
		public static extern short GetTransferResult(IntPtr transfer);

		[DllImport("IxdaZo", EntryPoint = "TransferContextGetSize", CallingConvention = CallingConvention.Cdecl)]
		public static extern long GetTransferSize(IntPtr transfer);

		[DllImport("IxdaZo", EntryPoint = "TransferContextGetTag", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr GetTransferTag(IntPtr transfer);

		[DllImport("IxdaZo", EntryPoint = "TransferContextGetType", CallingConvention = CallingConvention.Cdecl)]
		public static extern short GetTransferType(IntPtr transfer);

		[DllImport("IxdaZo", EntryPoint = "TransferContextRelease", CallingConvention = CallingConvention.Cdecl)]
		public static extern void ReleaseTransfer(IntPtr transfer);

		[DllImport("IxdaZo", EntryPoint = "TransferContextGetBuffer", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr GetTransferBuffer(IntPtr transfer);

		[DllImport("IxdaZo", EntryPoint = "TransferContextGetItemCount", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint GetTransferItemCount(IntPtr transfer);

		/// <summary>
		/// The item getters take no index; they read whichever item the seek functions last
		/// positioned the cursor on.
		/// </summary>
		[DllImport("IxdaZo", EntryPoint = "TransferContextGetItemPath", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr GetTransferItemPath(IntPtr transfer);

		[DllImport("IxdaZo", EntryPoint = "TransferContextGetItemResult", CallingConvention = CallingConvention.Cdecl)]
		public static extern short GetTransferItemResult(IntPtr transfer);

		[DllImport("IxdaZo", EntryPoint = "TransferContextGetItemType", CallingConvention = CallingConvention.Cdecl)]
		public static extern short GetTransferItemType(IntPtr transfer);

		/// <summary>
		/// Call this before reading the first item, then SeekNextTransferItem after each one;
		/// TftpResult repeats this for GetTransferItemCount items.
		/// </summary>
		[DllImport("IxdaZo", EntryPoint = "TransferContextSeekFirstItem", CallingConvention = CallingConvention.Cdecl)]
		public static extern void SeekFirstTransferItem(IntPtr transfer);

		[DllImport("IxdaZo", EntryPoint = "TransferContextSeekNextItem", CallingConvention = CallingConvention.Cdecl)]
		public static extern void SeekNextTransferItem(IntPtr transfer);

		[DllImport("IxdaZo", EntryPoint = "TransferContextAbort", CallingConvention = CallingConvention.Cdecl)]
		public static extern void TerminateTransfer(IntPtr transfer);
	}
}
