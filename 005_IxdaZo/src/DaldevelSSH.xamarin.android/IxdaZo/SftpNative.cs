/*
 * Declares the C entry points of the native IxdaZo library that run SFTP sessions, each bound with
 * the cdecl convention. A session context comes from CreateContext and is passed to Connect, the
 * file operations and finally Release. Most operations return a transfer pointer, which SftpResult
 * reads through the TransferContext accessors and then hands to ReleaseTransfer. Strings cross as
 * raw pointers, so callers marshal them to and from native memory themselves. Byte parameters and
 * returns act as flags, where nonzero means true.
 */
namespace IxdaZo
{
	using System;
	using System.Runtime.InteropServices;

	internal class SftpNativeAPI
	{
		/// <summary>
		/// Must match the native list entry field for field and in the same order, because
		/// SftpResult copies it straight from the pointer that GetListItem returns, using
		/// Marshal.PtrToStructure.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct Item
		{
			/// <summary>
			/// Points to a native UTF-8 name; ListItem copies it into a managed string before
			/// SftpResult releases the transfer.
			/// </summary>
			public IntPtr FileName;
			public long FileSize;
			public System.Int16 Year;
			/// <summary>
			/// ListItem adds 1 before building a DateTime, so 0 becomes January and 11 becomes
			/// December.
			/// </summary>
			public System.SByte Month;	// 0 - 11
			public System.SByte Day;	// 1 - 31
			/// <summary>
			/// If Hour, Min or Sec is negative, ListItem keeps only the date.
			/// </summary>
			public System.SByte Hour;	// 0 - 23
			public System.SByte Min;	// 0 - 59
			public System.SByte Sec;	// 0 - 59
			/// <summary>
			/// Nothing on the managed side reads it, but removing it would move IsDirectory to the
			/// wrong offset.
			/// </summary>
			public byte Dummy;
			/// <summary>
			/// Nonzero means the entry is a directory.
			/// </summary>
			public byte IsDirectory;
		}

		[DllImport("IxdaZo", EntryPoint = "SftpAbort", CallingConvention = CallingConvention.Cdecl)]
		public static extern void Abort(IntPtr context, IntPtr transfer);

		[DllImport("IxdaZo", EntryPoint = "SftpAddItem", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr AddItem(IntPtr context, IntPtr sourcePath, byte isRemote);

		[DllImport("IxdaZo", EntryPoint = "SftpConnect", CallingConvention = CallingConvention.Cdecl)]
		public static extern System.Int16 Connect(IntPtr context);

		/// <summary>
		/// Copy, Delete, Get, Move and Put take no source path, so the items they act on come from
		/// state already held in the context. Each returns a transfer pointer for SftpResult.
		/// </summary>
		[DllImport("IxdaZo", EntryPoint = "SftpCopy", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr Copy(IntPtr context, IntPtr destinationDir, byte mode);

		/// <summary>
		/// The callback delegate is handed to native code, so the caller must keep a reference to
		/// it while the context lives. Otherwise the garbage collector may collect it while native
		/// code can still call it.
		/// </summary>
		[DllImport("IxdaZo", EntryPoint = "SftpNew", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr CreateContext(UInt16 handle, CallbackFromNative callback);
		
		[DllImport("IxdaZo", EntryPoint = "SftpDelete", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr Delete(IntPtr context);

		[DllImport("IxdaZo", EntryPoint = "SftpDisconnect", CallingConvention = CallingConvention.Cdecl)]
		public static extern void Disconnect(IntPtr context);

		[DllImport("IxdaZo", EntryPoint = "SftpGet", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr Get(IntPtr context, IntPtr destinationDir, byte mode);

		[DllImport("IxdaZo", EntryPoint = "SftpGetToMem", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr GetToMem(IntPtr context, IntPtr buffer, uint bufferSize, IntPtr sourcePath);

		[DllImport("IxdaZo", EntryPoint = "SftpGetHomeDir", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr GetHomeDir(IntPtr context);

		/// <summary>
		/// Returns a pointer to the Item at that index, for indexes below GetListItemCount;
		/// SftpResult marshals each one into a ListItem.
		/// </summary>
		[DllImport("IxdaZo", EntryPoint = "SftpGetListItem", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr GetListItem(IntPtr transfer, uint index);

		/// <summary>
		/// SftpResult reads this pointer for every transfer-type result and exposes it through its
		/// internal Buffer property.
		/// </summary>
		[DllImport("IxdaZo", EntryPoint = "TransferContextGetBuffer", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr GetTransferBuffer(IntPtr transfer);

		[DllImport("IxdaZo", EntryPoint = "SftpGetListItemCount", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint GetListItemCount(IntPtr transfer);

		[DllImport("IxdaZo", EntryPoint = "TransferContextGetProgress", CallingConvention = CallingConvention.Cdecl)]
		public static extern long GetTransferProgress(IntPtr transfer);

		/// <summary>
		/// SftpResult casts this Int16 straight to CompletionCode, so native codes and enum values
		/// must agree.
		/// </summary>
		[DllImport("IxdaZo", EntryPoint = "TransferContextGetResult", CallingConvention = CallingConvention.Cdecl)]
		public static extern System.Int16 GetTransferResult(IntPtr transfer);

		[DllImport("IxdaZo", EntryPoint = "TransferContextGetSize", CallingConvention = CallingConvention.Cdecl)]
		public static extern long GetTransferSize(IntPtr transfer);

		[DllImport("IxdaZo", EntryPoint = "TransferContextGetTag", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr GetTransferTag(IntPtr transfer);

		[DllImport("IxdaZo", EntryPoint = "TransferContextGetType", CallingConvention = CallingConvention.Cdecl)]
		public static extern System.Int16 GetTransferType(IntPtr transfer);

		/// <summary>
		/// SftpResult frees the transfer at once only when this returns zero. A resumable transfer
		/// stays allocated for the calls that take a transfer, such as Resume, PauseTransfer,
		/// UnpauseTransfer and Abort.
		/// </summary>
		[DllImport("IxdaZo", EntryPoint = "TransferContextIsResumable", CallingConvention = CallingConvention.Cdecl)]
		public static extern byte IsTransferResumable(IntPtr transfer);

		[DllImport("IxdaZo", EntryPoint = "SftpMove", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr Move(IntPtr context, IntPtr destinationDir, byte mode);

		[DllImport("IxdaZo", EntryPoint = "SftpNewDir", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr NewDir(IntPtr context, IntPtr remotePath);

		[DllImport("IxdaZo", EntryPoint = "SftpPut", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr Put(IntPtr context, IntPtr destinationDir, byte mode);

		[DllImport("IxdaZo", EntryPoint = "SftpPauseTransfer", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr PauseTransfer(IntPtr context, IntPtr transfer);

		[DllImport("IxdaZo", EntryPoint = "SftpUnpauseTransfer", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr UnpauseTransfer(IntPtr context, IntPtr transfer);

		/// <summary>
		/// buffer and bufferSize describe memory the caller owns; native code receives only the
		/// pointer and the byte count.
		/// </summary>
		[DllImport("IxdaZo", EntryPoint = "SftpPutFromMem", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr PutFromMem(IntPtr context, IntPtr destPath, IntPtr buffer, uint bufferSize);

		[DllImport("IxdaZo", EntryPoint = "SftpQueryList", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr QueryList(IntPtr context, IntPtr item);

		[DllImport("IxdaZo", EntryPoint = "SftpRelease", CallingConvention = CallingConvention.Cdecl)]
		public static extern void Release(IntPtr context);

		/// <summary>
		/// SftpResult calls this itself after reading a non-resumable result, so only resumable
		/// transfers are left for the pointer's holder to release.
		/// </summary>
		[DllImport("IxdaZo", EntryPoint = "TransferContextRelease", CallingConvention = CallingConvention.Cdecl)]
		public static extern void ReleaseTransfer(IntPtr transfer);

		[DllImport("IxdaZo", EntryPoint = "SftpRename", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr Rename(IntPtr context, IntPtr remotePath, IntPtr newItemName, byte mode);

		[DllImport("IxdaZo", EntryPoint = "SftpSetShowHidenFiles", CallingConvention = CallingConvention.Cdecl)]
		public static extern void SetShowHidden(IntPtr context, byte isShowHidden);

		[DllImport("IxdaZo", EntryPoint = "SftpSetTransferBufferSize", CallingConvention = CallingConvention.Cdecl)]
		public static extern void SetTransferBufferSize(IntPtr context, int size);

		/// <summary>
		/// The item accessors below read the transfer's current item. SeekFirstTransferItem resets
		/// that item and SeekNextTransferItem advances it; SftpResult steps once per item, up to
		/// GetTransferItemCount.
		/// </summary>
		[DllImport("IxdaZo", EntryPoint = "TransferContextGetItemCount", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint GetTransferItemCount(IntPtr transfer);

		[DllImport("IxdaZo", EntryPoint = "TransferContextGetItemPath", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr GetTransferItemPath(IntPtr transfer);

		[DllImport("IxdaZo", EntryPoint = "TransferContextGetItemResult", CallingConvention = CallingConvention.Cdecl)]
		public static extern System.Int16 GetTransferItemResult(IntPtr transfer);

		[DllImport("IxdaZo", EntryPoint = "TransferContextGetItemType", CallingConvention = CallingConvention.Cdecl)]
		public static extern System.Int16 GetTransferItemType(IntPtr transfer);

		/// <summary>
		/// Takes an existing resumable transfer with an overwrite flag and returns a transfer
		/// pointer that goes through SftpResult like the others.
		/// </summary>
		[DllImport("IxdaZo", EntryPoint = "SftpResume", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr Resume(IntPtr context, IntPtr transfer, byte isOverwrite);

		[DllImport("IxdaZo", EntryPoint = "TransferContextSeekFirstItem", CallingConvention = CallingConvention.Cdecl)]
		public static extern void SeekFirstTransferItem(IntPtr transfer);

		[DllImport("IxdaZo", EntryPoint = "TransferContextSeekNextItem", CallingConvention = CallingConvention.Cdecl)]
		public static extern void SeekNextTransferItem(IntPtr transfer);

		[DllImport("IxdaZo", EntryPoint = "TransferContextAbort", CallingConvention = CallingConvention.Cdecl)]
		public static extern void TerminateTransfer(IntPtr transfer);

	}
}
