/*
 * Turns a native SFTP transfer pointer into a read-only managed result. The constructor reads the
 * completion code, command type, resumable flag and tag once. Then, depending on the command type,
 * it copies either the directory listing or the per-item outcomes into arrays. A null pointer
 * yields a failed Empty result, and an unlisted command type is reported as Empty. Non-resumable
 * transfers are released before the constructor returns, so later reads come from the copied
 * fields.
 */
namespace IxdaZo
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Runtime.InteropServices;

	public class SftpResult : IIxdaZoResult
	{
		public struct ListItem : IIxdaZoResultListItem
		{
			public bool IsDirectory { get; private set; }
			public DateTime LastModified { get; private set; }
			public string Name { get; private set; }
			public long Size { get; private set; }

			internal ListItem(SftpNativeAPI.Item raw) : this()
			{
				this.Name = IxdaZoHelper.StringFromNativeUtf8(raw.FileName);
				this.Size = raw.FileSize;
				// A negative time part makes the date fall at midnight. Example: Month 0, Day 5,
				// Hour -1 gives day 5 of January at 00:00.
				if (raw.Hour < 0 || raw.Min < 0 || raw.Sec < 0)
				{
					this.LastModified = new DateTime((int)raw.Year, raw.Month + 1, (int)raw.Day);
				}
				else
				{
					this.LastModified = new DateTime((int)raw.Year, raw.Month + 1, (int)raw.Day, (int)raw.Hour, (int)raw.Min, (int)raw.Sec);
				}
				this.IsDirectory = (raw.IsDirectory != 0);
			}
		}

		public class TransferItem : BaseTransferItem
		{

		}

		readonly IntPtr buffer;
		readonly ResultType commandType;
		readonly bool isResumable;
		readonly ListItem[] listItems;
		readonly CompletionCode result;
		readonly IntPtr transfer;
		readonly IntPtr transferId;
		readonly TransferItem[] transferItems;

		internal SftpResult(IntPtr transfer)
		{
			this.transfer = transfer;
			// A null pointer from a native call becomes FAIL with type Empty, and both arrays stay
			// null.
			if (transfer == IntPtr.Zero)
			{
				this.result = CompletionCode.FAIL;
				this.commandType = ResultType.Empty;
				this.isResumable = false;
				this.transferId = IntPtr.Zero;
			}
			else
			{
				this.result = (CompletionCode)SftpNativeAPI.GetTransferResult(transfer);
				this.commandType = (ResultType)SftpNativeAPI.GetTransferType(transfer);
				this.isResumable = (SftpNativeAPI.IsTransferResumable(transfer) != 0);
				this.transferId = SftpNativeAPI.GetTransferTag(transfer);

				switch (this.commandType)
				{
					case ResultType.List:
						{
							uint itemCount = SftpNativeAPI.GetListItemCount(this.transfer);
							this.listItems = new ListItem[itemCount];

							for (uint i = 0; i < itemCount; ++i)
							{
								// Each index yields a pointer to a native Item, which is copied
								// into managed memory before it is wrapped.
								SftpNativeAPI.Item item = (SftpNativeAPI.Item)Marshal.PtrToStructure(SftpNativeAPI.GetListItem(this.transfer, i), typeof(SftpNativeAPI.Item));
								this.listItems[i] = new ListItem(item);
							}
							break;
						}

					case ResultType.NewDir:
						{
							this.transferItems = new TransferItem[1];
							TransferItem transferItem = new TransferItem();
							IntPtr path = SftpNativeAPI.GetTransferItemPath(this.transfer);
							transferItem.Name = IxdaZoHelper.StringFromNativeUtf8(path);
							transferItem.Result = (CompletionCode)SftpNativeAPI.GetTransferResult(this.transfer);
							transferItem.IsDirectory = (this.commandType != ResultType.Rename);

							this.transferItems[0] = transferItem;

							break;
						}

					case ResultType.Rename:
					case ResultType.Delete:
					case ResultType.Download:
					case ResultType.Upload:
					case ResultType.Move:
					case ResultType.Copy:
						{
							// The buffer pointer is read here, before the transfer may be released
							// below.
							this.buffer = SftpNativeAPI.GetTransferBuffer(this.transfer);
							uint itemCount = SftpNativeAPI.GetTransferItemCount(this.transfer);
							this.transferItems = new TransferItem[itemCount];
							// The item accessors read a cursor, so it is reset first and advanced
							// after each item; GetTransferItemCount sets the number of steps.
							SftpNativeAPI.SeekFirstTransferItem(this.transfer);
							for (uint i = 0; i < itemCount; ++i)
							{
								TransferItem transferItem = new TransferItem();
								IntPtr path = SftpNativeAPI.GetTransferItemPath(this.transfer);
								transferItem.Name = IxdaZoHelper.StringFromNativeUtf8(path);
								transferItem.Result = (CompletionCode)SftpNativeAPI.GetTransferItemResult(this.transfer);
								transferItem.IsDirectory = (SftpNativeAPI.GetTransferItemType(this.transfer) != 0);

								this.transferItems[i] = transferItem;
								SftpNativeAPI.SeekNextTransferItem(this.transfer);
							}
							break;
						}

					// Any other command type stores no items, so both arrays stay null.
					default:
						this.commandType = ResultType.Empty;
						break;
				}

				// Only non-resumable transfers are released here; a resumable one stays allocated
				// for later native calls that take the transfer.
				if (!this.isResumable)
				{
					SftpNativeAPI.ReleaseTransfer(transfer);
				}
			}
		}

		public ResultType CommandType
		{
			get
			{
				return this.commandType;
			}
		}

		/// <summary>
		/// Null for List and Empty results.
		/// </summary>
		public BaseTransferItem[] Details
		{
			get
			{
				return this.transferItems;
			}
		}

		public ResultType IxdaZoCommandType
		{
			get
			{
				return this.commandType;
			}
		}

		/// <summary>
		/// Holds the native tag, not the transfer pointer itself.
		/// </summary>
		public IntPtr Id
		{
			get
			{
				return this.transferId;
			}
		}

		public bool IsResumable
		{
			get
			{
				return this.isResumable;
			}
		}

		public ListItem[] List
		{
			get
			{
				return this.listItems;
			}
		}

		public CompletionCode Result
		{
			get
			{
				return this.result;
			}
		}

		internal IntPtr Buffer
		{
			get
			{
				return this.buffer;
			}
		}

		/// <summary>
		/// Never returns null: a result without a listing gives an empty array.
		/// </summary>
		public IIxdaZoResultListItem[] GetList()
		{
			var list = this.List;
			if (list != null)
			{
				return list.OfType<IIxdaZoResultListItem>().ToArray();
			}
			else
			{
				return new IIxdaZoResultListItem[0];
			}
		}
	}
}
