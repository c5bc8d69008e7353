/*
 * Declares the native entry points of the "IxdaZo" library and wraps the transfer handles they
 * return in a managed result object. FtpNativeAPI only maps C functions, with cdecl calling, onto
 * static methods; paths and buffers cross the boundary as raw IntPtr values, so the callers do
 * their own string marshalling. FtpResult takes one transfer handle and reads its completion code,
 * type, resumable flag and tag. Depending on the type, it copies either the directory listing or
 * the per-item outcomes into managed arrays. It then releases the native transfer, unless the
 * transfer is resumable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace IxdaZo
{
	/// <summary>
	/// Holds only extern declarations and no state. Every FTP call takes the context from
	/// CreateContext, and most of them return a transfer handle that FtpResult can read.
	/// </summary>
	internal class FtpNativeAPI
	{
		#region Callback
		/// <summary>
		/// If the native side keeps the callback delegate for later calls, the caller must keep
		/// that delegate referenced, or the garbage collector can reclaim it while native code
		/// still holds the pointer.
		/// </summary>
		[DllImport("IxdaZo", EntryPoint = "FtpNew", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr CreateContext(UInt16 instance, CallbackFromNative callback, byte transferChannelCount, byte isPassive);

		[DllImport("IxdaZo", EntryPoint = "FtpDelete", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr Delete(IntPtr context);
		#endregion

		#region Connect/Disconnect
		[DllImport("IxdaZo", EntryPoint = "FtpConnect", CallingConvention = CallingConvention.Cdecl)]
		public static extern short Connect(IntPtr context);

		[DllImport("IxdaZo", EntryPoint = "FtpDisconnect", CallingConvention = CallingConvention.Cdecl)]
		public static extern void Disconnect(IntPtr context);
		#endregion

		#region ListItem
		/// <summary>
		/// Marshal.PtrToStructure in FtpResult copies native memory straight into this layout, so
		/// the order, types and sizes of these fields must match the native struct exactly;
		/// reordering or resizing any field shifts every later field.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct Item
		{
			public IntPtr FileName;
			public long FileSize;
			public Int16 Year;
			/// <summary>
			/// ListItem adds 1 before building a DateTime, so the native value here counts months
			/// from 0.
			/// </summary>
			public sbyte Month;
			public sbyte Day;
			/// <summary>
			/// ListItem treats a negative value in Hour, Min or Sec as a missing time of day.
			/// </summary>
			public sbyte Hour;
			public sbyte Min;
			public sbyte Sec;
			public byte Dummy;
			public byte IsDirectory;
		}

		/// <summary>
		/// Returns a pointer to the Item at the given index. FtpResult only asks for indexes below
		/// GetListItemCount, so it never reads past the listing.
		/// </summary>
		[DllImport("IxdaZo", EntryPoint = "FtpGetListItem", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr GetListItem(IntPtr transfer, UInt32 index);

		[DllImport("IxdaZo", EntryPoint = "FtpGetListItemCount", CallingConvention = CallingConvention.Cdecl)]
		public static extern UInt32 GetListItemCount(IntPtr transfer);
		#endregion

		#region FtpContext
		[DllImport("IxdaZo", EntryPoint = "FtpIsConnected", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr IsConnected(IntPtr context, IntPtr item);

		[DllImport("IxdaZo", EntryPoint = "FtpRelease", CallingConvention = CallingConvention.Cdecl)]
		public static extern void Release(IntPtr context);

		[DllImport("IxdaZo", EntryPoint = "FtpRename", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr Rename(IntPtr context, IntPtr remotePath, IntPtr newItemName, byte mode);

		[DllImport("IxdaZo", EntryPoint = "FtpPut", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr Put(IntPtr context, IntPtr destinationDir, byte mode, byte isTransferAscii);
		
        [DllImport("IxdaZo", EntryPoint = "FtpAbort", CallingConvention = CallingConvention.Cdecl)]
		public static extern void Abort(IntPtr context, IntPtr transfer);

		[DllImport("IxdaZo", EntryPoint = "FtpGet", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr Get(IntPtr context, IntPtr destinationDir, byte mode, byte isTransferAscii);

		[DllImport("IxdaZo", EntryPoint = "FtpMove", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr Move(IntPtr context, IntPtr destinationDir, byte mode);

		[DllImport("IxdaZo", EntryPoint = "FtpGetHomeDir", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr GetHomeDir(IntPtr context);

		[DllImport("IxdaZo", EntryPoint = "FtpQueryList", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr QueryList(IntPtr context, IntPtr path);

		[DllImport("IxdaZo", EntryPoint = "FtpNewDir", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr NewDir(IntPtr context, IntPtr remotePath);

		[DllImport("IxdaZo", EntryPoint = "FtpPutFromMem", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr PutFromMem(IntPtr context, IntPtr destPath, IntPtr buffer, UInt32 bufferSize);

		[DllImport("IxdaZo", EntryPoint = "FtpGetToMem", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr GetToMem(IntPtr context, IntPtr buffer, UInt32 bufferSize, IntPtr sourcePath);

		[DllImport("IxdaZo", EntryPoint = "FtpAddItem", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr AddItem(IntPtr context, IntPtr sourcePath, byte isRemote);

		[DllImport("IxdaZo", EntryPoint = "FtpPauseTransfer", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr PauseTransfer(IntPtr context, IntPtr transfer);

		[DllImport("IxdaZo", EntryPoint = "FtpUnpauseTransfer", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr UnpauseTransfer(IntPtr context, IntPtr transfer);

		[DllImport("IxdaZo", EntryPoint = "FtpIsPauseSupported", CallingConvention = CallingConvention.Cdecl)]
		public static extern byte IsPauseSupported(IntPtr context);

		[DllImport("IxdaZo", EntryPoint = "FtpSetTransferBufferSize", CallingConvention = CallingConvention.Cdecl)]
		public static extern void SetTransferBufferSize(IntPtr context, UInt32 size);

		/// <summary>
		/// Resume ftp transfer which contains one or multiple children.
		/// </summary>
		/// <param name="context"> Ftp context </param>
		/// <param name="transfer"> Transfer context </param>
		/// <param name="isOverwrite"> A transfer when its resulted file is found on the target place,
		/// can be canceled or overwritten. This flag decides the behavior.  </param>
		[DllImport("IxdaZo", EntryPoint = "FtpResume", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr Resume(IntPtr context, IntPtr transfer, byte isOverwrite);

		#endregion

		#region TransferContext
		/// <summary>
		/// Returns the transfer's buffer.
		/// </summary>
		/// <param name="transfer"> Transfer's context </param>
		[DllImport("IxdaZo", EntryPoint = "TransferContextGetBuffer", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr GetTransferBuffer(IntPtr transfer);

		/// <summary>
		/// Returns the number of children contained in the transfer context
		/// </summary>
		[DllImport("IxdaZo", EntryPoint = "TransferContextGetItemCount", CallingConvention = CallingConvention.Cdecl)]
		public static extern UInt32 GetTransferItemCount(IntPtr transfer);

		/// <summary>
		/// Moves the reading cursor to the beginning of the items list
		/// </summary>
		[DllImport("IxdaZo", EntryPoint = "TransferContextSeekFirstItem", CallingConvention = CallingConvention.Cdecl)]
		public static extern void SeekFirstTransferItem(IntPtr transfer);


		/// <summary>
		/// Moves the reading cursor to the next child item.
		/// </summary>
		[DllImport("IxdaZo", EntryPoint = "TransferContextSeekNextItem", CallingConvention = CallingConvention.Cdecl)]
		public static extern void SeekNextTransferItem(IntPtr transfer);

		/// <summary>
		/// Reads the path of the item under the transfer's cursor. FtpResult also calls this for
		/// single-item results without seeking first.
		/// </summary>
		[DllImport("IxdaZo", EntryPoint = "TransferContextGetItemPath", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr GetTransferItemPath(IntPtr transfer);

		/// <summary>
		/// Returns the result of the child item on which the cursor is currently on.
		/// </summary>
		[DllImport("IxdaZo", EntryPoint = "TransferContextGetItemResult", CallingConvention = CallingConvention.Cdecl)]
		public static extern Int16 GetTransferItemResult(IntPtr transfer);

		/// <summary>
		/// Returns the type of the child item on which the cursor is currently on.
		/// 0 for file
		/// 1 for directory
		/// </summary>
		[DllImport("IxdaZo", EntryPoint = "TransferContextGetItemType", CallingConvention = CallingConvention.Cdecl)]
		public static extern Int16 GetTransferItemType(IntPtr transfer);

		/// <summary>
		/// Returns the overall outcome as Int16. FtpResult casts it straight to CompletionCode, so
		/// the two numbering schemes must agree.
		/// </summary>
		[DllImport("IxdaZo", EntryPoint = "TransferContextGetResult", CallingConvention = CallingConvention.Cdecl)]
		public static extern Int16 GetTransferResult(IntPtr transfer);

		[DllImport("IxdaZo", EntryPoint = "TransferContextGetType", CallingConvention = CallingConvention.Cdecl)]
		public static extern Int16 GetTransferType(IntPtr transfer);

		[DllImport("IxdaZo", EntryPoint = "TransferContextGetProgress", CallingConvention = CallingConvention.Cdecl)]
		public static extern Int64 GetTransferProgress(IntPtr transfer);

		[DllImport("IxdaZo", EntryPoint = "TransferContextGetSize", CallingConvention = CallingConvention.Cdecl)]
		public static extern Int64 GetTransferSize(IntPtr transfer);

		[DllImport("IxdaZo", EntryPoint = "TransferContextIsResumable", CallingConvention = CallingConvention.Cdecl)]
		public static extern byte IsTransferResumable(IntPtr transfer);

		[DllImport("IxdaZo", EntryPoint = "TransferContextGetTag", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr GetTransferTag(IntPtr transfer);

		/// <summary>
		/// After this call, the handle must not be passed to any other function here. FtpResult
		/// makes this call at the end of its constructor for every non-resumable transfer.
		/// </summary>
		[DllImport("IxdaZo", EntryPoint = "TransferContextRelease", CallingConvention = CallingConvention.Cdecl)]
		public static extern void ReleaseTransfer(IntPtr transfer);

		/// <summary>
		/// End the transfer prematurely.
		/// </summary>
		[DllImport("IxdaZo", EntryPoint = "TransferContextAbort", CallingConvention = CallingConvention.Cdecl)]
		public static extern void TerminateTransfer(IntPtr transfer);

		#endregion
	}

	/// <summary>
	/// Takes an immutable snapshot of a finished native transfer. Every value is copied out in the
	/// constructor, so the object stays readable after the native transfer has been released.
	/// </summary>
	public class FtpResult : IIxdaZoResult
	{
		readonly IntPtr buffer;
		readonly ResultType commandType;
		readonly bool isResumable;
		readonly ListItem[] listItems;

		readonly CompletionCode result;
		readonly IntPtr transfer;
		readonly IntPtr transferId;
		readonly BaseTransferItem[] transferItems;

		/// <summary>
		/// A zero handle yields FAIL and Empty, and both arrays stay null. GetList still returns an
		/// empty array in that case, but Details returns null.
		/// </summary>
		internal FtpResult(IntPtr transfer)
		{
			this.transfer = transfer;

			if (transfer == IntPtr.Zero)
			{
				result = CompletionCode.FAIL;
				commandType = ResultType.Empty;
				isResumable = false;
				transferId = IntPtr.Zero;
				return;
			}

			// These reads must come before ReleaseTransfer at the end of the constructor, because
			// the handle may no longer be valid after that call.
			result = (CompletionCode)FtpNativeAPI.GetTransferResult(transfer);
			commandType = (ResultType)FtpNativeAPI.GetTransferType(transfer);
			// The native flag is a byte: any nonzero value counts as resumable.
			isResumable = FtpNativeAPI.IsTransferResumable(transfer) == 0 ? false : true;
			transferId = FtpNativeAPI.GetTransferTag(transfer);

			switch (commandType)
			{
				// The listing is read by index. For example, a count of 3 produces
				// listItems[0..2], each built from its own marshalled Item.
				case ResultType.List:
					UInt32 itemCount = FtpNativeAPI.GetListItemCount(this.transfer);
					listItems = new ListItem[itemCount];

					for (UInt32 i = 0; i < itemCount; i++)
					{
						var nativeItem = (FtpNativeAPI.Item)Marshal.PtrToStructure(FtpNativeAPI.GetListItem(this.transfer, i), typeof(FtpNativeAPI.Item));
						listItems[i] = new ListItem(nativeItem);
					}
					break;
				// These results carry one item. Its IsDirectory flag is always set to true, and
				// its Result comes from the whole transfer rather than from GetTransferItemResult.
				case ResultType.NewDir:
				case ResultType.IsConnected:
					transferItems = new TransferItem[1];
					var item = new TransferItem();
					var cName = FtpNativeAPI.GetTransferItemPath(this.transfer);
					item.Name = IxdaZoHelper.StringFromNativeUtf8(cName);
					item.Result = (CompletionCode)FtpNativeAPI.GetTransferResult(this.transfer);
					item.IsDirectory = true;
					transferItems[0] = item;
					break;
				case ResultType.Rename:
				case ResultType.Delete:
				case ResultType.Download:
				case ResultType.Upload:
				case ResultType.Move:
					// The buffer pointer is kept for the internal Buffer property. For every other
					// result type it stays IntPtr.Zero.
					buffer = FtpNativeAPI.GetTransferBuffer(this.transfer);
					UInt32 uCnt = FtpNativeAPI.GetTransferItemCount(this.transfer);
					transferItems = new TransferItem[uCnt];
					// The cursor is reset before the loop. Each pass reads the current item and
					// then advances, so with uCnt = 2 the code reads items 0 and 1 and seeks
					// twice.
					FtpNativeAPI.SeekFirstTransferItem(this.transfer);
					for (UInt32 i = 0; i < uCnt; i++)
					{
						var transferItem = new TransferItem();
						var pName = FtpNativeAPI.GetTransferItemPath(this.transfer);
						transferItem.Name = IxdaZoHelper.StringFromNativeUtf8(pName);
						transferItem.Result = (CompletionCode)FtpNativeAPI.GetTransferItemResult(this.transfer);
						transferItem.IsDirectory = FtpNativeAPI.GetTransferItemType(this.transfer) == 0 ? false : true;
						transferItems[i] = transferItem;

						FtpNativeAPI.SeekNextTransferItem(this.transfer);
					}
					break;

				// An unrecognised transfer type becomes Empty, and neither array is filled. The
				// result code and resumable flag read earlier are still kept.
				default:
					commandType = ResultType.Empty;
					break;
			}

			// A resumable transfer is not released here, so its native handle stays valid for
			// later calls such as Resume. This class does not free that handle itself.
			if (!isResumable)
			{
				FtpNativeAPI.ReleaseTransfer(transfer);
			}
		}

		public ResultType CommandType
		{
			get { return commandType; }
		}

		public BaseTransferItem[] Details
		{
			get { return transferItems; }
		}

		/// <summary>
		/// Returns the same value as CommandType.
		/// </summary>
		public ResultType IxdaZoCommandType
		{
			get { return commandType; }
		}

		/// <summary>
		/// This is the tag from GetTransferTag, not the transfer handle itself. It is IntPtr.Zero
		/// when the constructor got a zero handle.
		/// </summary>
		public IntPtr Id
		{
			get { return transferId; }
		}

		public bool IsResumable
		{
			get { return isResumable; }
		}

		public ListItem[] List
		{
			get { return listItems; }
		}

		public CompletionCode Result
		{
			get { return result; }
		}

		internal IntPtr Buffer
		{
			get { return buffer; }
		}

		/// <summary>
		/// Returns an empty array instead of null when there is no listing, for example after a
		/// failed, unknown or non-list transfer.
		/// </summary>
		public IIxdaZoResultListItem[] GetList()
		{
			return List?.OfType<IIxdaZoResultListItem>().ToArray() ?? new IIxdaZoResultListItem[0];
		}

		public struct ListItem : IIxdaZoResultListItem
		{
			/// <summary>
			/// The struct is first set to its default value so that every auto-property is
			/// definitely assigned before the constructor assigns the properties one by one.
			/// </summary>
			internal ListItem(FtpNativeAPI.Item raw)
			{
				this = default(ListItem);
				Name = IxdaZoHelper.StringFromNativeUtf8(raw.FileName);
				Size = raw.FileSize;
				// If any time part is negative, only the date is kept, at midnight. For example,
				// Year 2020, Month 0, Day 5 and Hour -1 give 5 January at 00:00.
				if (raw.Hour < 0 || raw.Min < 0 || raw.Sec < 0)
					LastModified = new DateTime(raw.Year, raw.Month + 1, raw.Day);
				else
					LastModified = new DateTime(raw.Year, raw.Month + 1, raw.Day, raw.Hour, raw.Min, raw.Sec);
				// As with the other native flags, any nonzero byte means a directory.
				IsDirectory = raw.IsDirectory == 0 ? false : true;
			}

			public bool IsDirectory { get; private set; }

			public DateTime LastModified { get; private set; }

			public string Name { get; private set; }

			public long Size { get; private set; }
		}

		/// <summary>
		/// FtpResult fills its Details arrays with this concrete type. Because those arrays are
		/// created as TransferItem[] but exposed as BaseTransferItem[], storing any other
		/// BaseTransferItem subtype in them throws ArrayTypeMismatchException.
		/// </summary>
		public class TransferItem : BaseTransferItem
		{
			public TransferItem()
			{
			}
		}
	}
}
