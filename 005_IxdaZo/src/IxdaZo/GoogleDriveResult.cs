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

        readonly IntPtr buffer;
        readonly ResultType commandType;
        readonly bool isResumable;
        readonly CompletionCode result;
        readonly IntPtr transferId;
        readonly TransferItem[] transferItems;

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

            if (commandType != ResultType.List)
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
            return new IIxdaZoResultListItem[0];
        }
    }
}
