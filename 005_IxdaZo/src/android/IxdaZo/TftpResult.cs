/*
 * Turns a finished native transfer into managed data in one pass inside the constructor. Download
 * and upload transfers keep their buffer pointer and have each item copied through the native
 * cursor. The transfer is released at the end of that pass. ListItem converts a native Item record
 * into managed strings, size, flag and date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace IxdaZo
{
	public class TftpResult : IIxdaZoResult
	{
		private readonly IntPtr buffer;
		private readonly ResultType commandType;

		private readonly ListItem[] listItems;
		private readonly CompletionCode result;
		private readonly IntPtr transfer;
		private readonly IntPtr transferId;
		private readonly BaseTransferItem[] transferItems;

		/// <summary>
		/// A zero transfer gives FAIL with type Empty and makes no native calls; otherwise the
		/// native transfer is released before the constructor returns.
		/// </summary>
		internal TftpResult(IntPtr transfer)
		{
			this.transfer = transfer;

			if (transfer == IntPtr.Zero)
			{
				result = CompletionCode.FAIL;
				commandType = ResultType.Empty;
				transferId = IntPtr.Zero;
				return;
			}
			else
			{
				// These casts rely on the native numeric codes matching the CompletionCode and
				// ResultType values.
				result = (CompletionCode)TftpNativeAPI.GetTransferResult(transfer);
				commandType = (ResultType)TftpNativeAPI.GetTransferType(transfer);
				transferId = TftpNativeAPI.GetTransferTag(transfer);

				switch (commandType)
				{
					case ResultType.Download:
					case ResultType.Upload:
						buffer = TftpNativeAPI.GetTransferBuffer(this.transfer);

						// Example with a count of 2: seek first, read item 0, advance, read item
						// 1, advance, then the loop ends.
						uint itemCount = TftpNativeAPI.GetTransferItemCount(this.transfer);
						transferItems = new TransferItem[itemCount];
						TftpNativeAPI.SeekFirstTransferItem(this.transfer);

						for (int i = 0; i < itemCount; i++)
						{
							TransferItem transferItem = new TransferItem();

							IntPtr nativeUtf8Path = TftpNativeAPI.GetTransferItemPath(this.transfer);
							transferItem.Name = IxdaZoHelper.StringFromNativeUtf8(nativeUtf8Path);
							transferItem.Result = (CompletionCode)TftpNativeAPI.GetTransferItemResult(this.transfer);
							transferItem.IsDirectory = TftpNativeAPI.GetTransferItemType(this.transfer) == 0 ? false : true;
							transferItems[i] = transferItem;

							TftpNativeAPI.SeekNextTransferItem(this.transfer);
						}
						break;
					// Any other transfer type is reported as Empty, and Details stays null.
					default:
						commandType = ResultType.Empty;
						break;
				}

				TftpNativeAPI.ReleaseTransfer(transfer);
			}
		}

		public ResultType CommandType => commandType;

		public BaseTransferItem[] Details => transferItems;

		public ResultType IxdaZoCommandType => commandType;

		public IntPtr Id => transferId;

		public ListItem[] List => listItems;

		public CompletionCode Result => result;

		internal IntPtr Buffer => buffer;

		/// <summary>
		/// Returns an empty array rather than null when List is null.
		/// </summary>
		public IIxdaZoResultListItem[] GetList()
		{
			return List?.OfType<IIxdaZoResultListItem>().ToArray() ?? new IIxdaZoResultListItem[0];
		}

		public struct ListItem : IIxdaZoResultListItem
		{
			/// <summary>
			/// Null native pointers become an empty FileName or a default LastModified instead of
			/// throwing.
			/// </summary>
			internal ListItem(TftpNativeAPI.Item raw) : this()
			{
				if (raw.FileName != IntPtr.Zero)
				{
					this.FileName = IxdaZoHelper.StringFromNativeUtf8(raw.FileName);
				}
				else
				{
					this.FileName = string.Empty;
				}

				this.FileSize = raw.FileSize;

				if (raw.LastModified != IntPtr.Zero)
				{
					// Since the datetime is stored as a string and not an epoch, we must parse it with .NET managed code.
					string dateString = Marshal.PtrToStringAnsi(raw.LastModified);

					try
					{
						// With a null provider, ParseExact uses the current culture; text that
						// does not match the format leaves LastModified at DateTime.MinValue.
						this.LastModified = DateTime.ParseExact(dateString, StringResources.TftpServerDateTimeFormat, null);
					}
					catch (FormatException)
					{
						this.LastModified = default;
					}
				}
				else
				{
					this.LastModified = default;
				}

				this.IsDirectory = raw.IsDirectory == 0 ? false : true;
			}

			public string FileName { get; private set; }

			public long FileSize { get; private set; }

			public bool IsDirectory { get; private set; }

			public DateTime LastModified { get; private set; }

			public string Name => FileName;

			public long Size => FileSize;
		}

		public class TransferItem : BaseTransferItem
		{
		}
	}
}
