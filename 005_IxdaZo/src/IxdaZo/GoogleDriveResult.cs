using System;

namespace IxdaZo
{
    /// <summary>
    /// The result of a completed Google Drive transfer, read from the native transfer context.
    /// </summary>
    public class GoogleDriveResult : IIxdaZoResult
    {
        public class TransferItem : BaseTransferItem
        {
        }

        /// <summary>
        /// A listed file or folder, with the id that names it in the other transfers.
        /// </summary>
        public class ListItem : IIxdaZoResultListItem
        {
            internal ListItem(GoogleDriveNativeAPI.Item raw, string id)
            {
                Id = id;
                Name = IxdaZoHelper.StringFromNativeUtf8(raw.FileName);
                Size = raw.FileSize;
                LastModified = new DateTime(raw.Year, raw.Month + 1, raw.Day, raw.Hour, raw.Min, raw.Sec, DateTimeKind.Utc);
                IsDirectory = raw.IsDirectory != 0;
            }

            public string Id { get; }

            public bool IsDirectory { get; }

            public DateTime LastModified { get; }

            public string Name { get; }

            public long Size { get; }
        }

        readonly IntPtr buffer;
        readonly ResultType commandType;
        readonly bool isResumable;
        readonly CompletionCode result;
        readonly IntPtr transferId;
        readonly TransferItem[] transferItems;
        readonly ListItem[] listItems = new ListItem[0];

        internal GoogleDriveResult(IntPtr transfer)
        {
            if (transfer == IntPtr.Zero)
            {
                result = CompletionCode.FAIL;
                commandType = ResultType.Empty;
                return;
            }

            result = (CompletionCode)GoogleDriveNativeAPI.GetTransferResult(transfer);
            commandType = (ResultType)GoogleDriveNativeAPI.GetTransferType(transfer);
            isResumable = GoogleDriveNativeAPI.IsTransferResumable(transfer) != 0;
            transferId = GoogleDriveNativeAPI.GetTransferTag(transfer);

            if (commandType == ResultType.List)
            {
                listItems = new ListItem[GoogleDriveNativeAPI.GetListItemCount(transfer)];
                for (uint i = 0; i < listItems.Length; i++)
                {
                    var raw = (GoogleDriveNativeAPI.Item)System.Runtime.InteropServices.Marshal.PtrToStructure(GoogleDriveNativeAPI.GetListItem(transfer, i), typeof(GoogleDriveNativeAPI.Item));
                    listItems[i] = new ListItem(raw, IxdaZoHelper.StringFromNativeUtf8(GoogleDriveNativeAPI.GetListItemId(transfer, i)));
                }
            }
            else
            {
                buffer = GoogleDriveNativeAPI.GetTransferBuffer(transfer);
                uint count = GoogleDriveNativeAPI.GetTransferItemCount(transfer);
                transferItems = new TransferItem[count];
                GoogleDriveNativeAPI.SeekFirstTransferItem(transfer);
                for (uint i = 0; i < count; i++)
                {
                    transferItems[i] = new TransferItem
                    {
                        Name = IxdaZoHelper.StringFromNativeUtf8(GoogleDriveNativeAPI.GetTransferItemPath(transfer)),
                        Result = (CompletionCode)GoogleDriveNativeAPI.GetTransferItemResult(transfer),
                        IsDirectory = GoogleDriveNativeAPI.GetTransferItemType(transfer) != 0
                    };
                    GoogleDriveNativeAPI.SeekNextTransferItem(transfer);
                }
            }

            if (!isResumable)
            {
                GoogleDriveNativeAPI.ReleaseTransfer(transfer);
            }
        }

        public BaseTransferItem[] Details => transferItems;

        public ResultType IxdaZoCommandType => commandType;

        public IntPtr Id => transferId;

        public bool IsResumable => isResumable;

        public CompletionCode Result => result;

        internal IntPtr Buffer => buffer;

        public IIxdaZoResultListItem[] GetList()
        {
            return listItems;
        }
    }
}
