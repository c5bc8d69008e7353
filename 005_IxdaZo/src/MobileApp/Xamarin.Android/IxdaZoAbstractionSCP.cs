/*
 * Wraps a native SCP library: ScpNativeAPI declares its cdecl entry points, and ScpResult turns a
 * native transfer handle into managed data. The ScpResult constructor first reads the result code,
 * kind, resumable flag and tag. Depending on the kind, it then copies out directory listing
 * entries, per-item transfer outcomes or a command reply. A transfer that is not resumable is
 * released at the end of the constructor, so every native read has to happen before that point.
 * ListItem converts one raw native listing record, and GetList exposes the listing through the
 * shared result interface.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Linq;


namespace IxdaZo
{
    /// <summary>
    /// Functions that take a transfer argument act on the handle that ScpResult is built from, and
    /// that handle is freed with ReleaseTransfer.
    /// </summary>
    internal class ScpNativeAPI
    {
        /// <summary>
        /// Mirrors the native listing record that Marshal.PtrToStructure copies. As a struct it is
        /// laid out sequentially, so field order and widths must match the native side exactly,
        /// including the Dummy byte before IsDirectory.
        /// </summary>
        public struct Item
        {
            /// <summary>
            /// Points to a UTF-8 string in native memory, which ListItem converts with
            /// IxdaZoHelper.StringFromNativeUtf8.
            /// </summary>
            public IntPtr FileName;
            public Int64 FileSize;

            public Int16 Year;
            /// <summary>
            /// Zero-based: ListItem adds one, so raw 11 becomes month 12.
            /// </summary>
            public sbyte Month;
            public sbyte Day;
            /// <summary>
            /// Hour, Min and Sec are signed; if any of them is negative, ListItem keeps only the
            /// date part.
            /// </summary>
            public sbyte Hour;
            public sbyte Min;
            public sbyte Sec;
            public byte Dummy;

            /// <summary>
            /// Any non-zero value means a directory.
            /// </summary>
            public byte IsDirectory;
        }

        [DllImport("IxdaZo", EntryPoint = "ScpNew", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr CreateContext(UInt16 handle, [MarshalAs(UnmanagedType.FunctionPtr)] CallbackFromNative callback);
        [DllImport("IxdaZo", EntryPoint = "ScpRelease", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Release(IntPtr context);
        [DllImport("IxdaZo", EntryPoint = "ScpSetShowHidenFiles", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetShowHidden(IntPtr context, byte isShowHidden);
        [DllImport("IxdaZo", EntryPoint = "ScpSetTransferBufferSize", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetTransferBufferSize(IntPtr context, Int32 size);
        [DllImport("IxdaZo", EntryPoint = "TransferContextRelease", CallingConvention = CallingConvention.Cdecl)]
        public static extern void ReleaseTransfer(IntPtr transfer);
        [DllImport("IxdaZo", EntryPoint = "ScpConnect", CallingConvention = CallingConvention.Cdecl)]
        public static extern short Connect(IntPtr context);
        [DllImport("IxdaZo", EntryPoint = "ScpDisconnect", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Disconnect(IntPtr context);

        [DllImport("IxdaZo", EntryPoint = "ScpGetCommandReply", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetReply(IntPtr transfer);

        [DllImport("IxdaZo", EntryPoint = "TransferContextGetType", CallingConvention = CallingConvention.Cdecl)]
        public static extern short GetTransferType(IntPtr transfer);
        [DllImport("IxdaZo", EntryPoint = "TransferContextIsResumable", CallingConvention = CallingConvention.Cdecl)]
        public static extern byte IsTransferResumable(IntPtr transfer);
        [DllImport("IxdaZo", EntryPoint = "TransferContextGetTag", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetTransferTag(IntPtr transfer);
        [DllImport("IxdaZo", EntryPoint = "TransferContextGetResult", CallingConvention = CallingConvention.Cdecl)]
        public static extern short GetTransferResult(IntPtr transfer);

        [DllImport("IxdaZo", EntryPoint = "ScpGetListItemCount", CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt32 GetListItemCount(IntPtr transfer);
        /// <summary>
        /// Returns a pointer to an Item record; valid indexes run from 0 to GetListItemCount minus
        /// one.
        /// </summary>
        [DllImport("IxdaZo", EntryPoint = "SftpGetListItem", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetListItem(IntPtr transfer, UInt32 index);

        [DllImport("IxdaZo", EntryPoint = "TransferContextGetItemCount", CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt32 GetTransferItemCount(IntPtr transfer);
        [DllImport("IxdaZo", EntryPoint = "TransferContextGetItemPath", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetTransferItemPath(IntPtr transfer);
        [DllImport("IxdaZo", EntryPoint = "TransferContextGetItemResult", CallingConvention = CallingConvention.Cdecl)]
        public static extern short GetTransferItemResult(IntPtr transfer);
        [DllImport("IxdaZo", EntryPoint = "TransferContextGetItemType", CallingConvention = CallingConvention.Cdecl)]
        public static extern short GetTransferItemType(IntPtr transfer);
        /// <summary>
        /// The item getters read the item under this cursor, so the cursor must be placed with
        /// SeekFirstTransferItem and advanced with SeekNextTransferItem.
        /// </summary>
        [DllImport("IxdaZo", EntryPoint = "TransferContextSeekFirstItem", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SeekFirstTransferItem(IntPtr transfer);
        [DllImport("IxdaZo", EntryPoint = "TransferContextSeekNextItem", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SeekNextTransferItem(IntPtr transfer);

        [DllImport("IxdaZo", EntryPoint = "TransferContextGetProgress", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int64 GetTransferProgress(IntPtr transfer);
        [DllImport("IxdaZo", EntryPoint = "TransferContextGetSize", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int64 GetTransferSize(IntPtr transfer);
        [DllImport("IxdaZo", EntryPoint = "TransferContextAbort", CallingConvention = CallingConvention.Cdecl)]
        public static extern void TerminateTransfer(IntPtr transfer);

        [DllImport("IxdaZo", EntryPoint = "ScpGetHomeDir", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetHomeDir(IntPtr context);
        [DllImport("IxdaZo", EntryPoint = "ScpExecuteCommand", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr Execute(IntPtr context, IntPtr command);
        [DllImport("IxdaZo", EntryPoint = "ScpDelete", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr Delete(IntPtr context);
        [DllImport("IxdaZo", EntryPoint = "ScpAbort", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Abort(IntPtr context, IntPtr transfer);
        [DllImport("IxdaZo", EntryPoint = "ScpCopy", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr Copy(IntPtr context, IntPtr destinationDir, byte mode);
        [DllImport("IxdaZo", EntryPoint = "ScpGet", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr Get(IntPtr context, IntPtr destinationDir, byte mode);
        [DllImport("IxdaZo", EntryPoint = "ScpMove", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr Move(IntPtr context, IntPtr destinationDir, byte mode);
        [DllImport("IxdaZo", EntryPoint = "ScpPut", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr Put(IntPtr context, IntPtr destinationDir, byte mode);
        [DllImport("IxdaZo", EntryPoint = "ScpPauseTransfer", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr PauseTransfer(IntPtr context, IntPtr transfer);
        [DllImport("IxdaZo", EntryPoint = "ScpUnpauseTransfer", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr UnpauseTransfer(IntPtr context, IntPtr transfer);
        [DllImport("IxdaZo", EntryPoint = "ScpQueryList", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr QueryList(IntPtr context, IntPtr item);
        [DllImport("IxdaZo", EntryPoint = "ScpNewDir", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr NewDir(IntPtr context, IntPtr remotePath);
        [DllImport("IxdaZo", EntryPoint = "ScpRename", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr Rename(IntPtr context, IntPtr remotePath, IntPtr newItemName, byte mode);
        [DllImport("IxdaZo", EntryPoint = "ScpAddItem", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr AddItem(IntPtr context, IntPtr sourcePath, byte isRemote);
        [DllImport("IxdaZo", EntryPoint = "ScpResume", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr Resume(IntPtr context, IntPtr transfer, byte isOverwrite);
    }

    public class ScpResult : IIxdaZoResult
    {
        public struct ListItem : IIxdaZoResultListItem
        {
            public string Name { get; private set; }
            public Int64 Size { get; private set; }
            public DateTime LastModified { get; private set; }
            public bool IsDirectory { get; private set; }

            /// <summary>
            /// Raw Hour 9, Min 5, Sec 0 gives a timestamp of 09:05:00; Hour -1 gives midnight of
            /// the same day. Values outside DateTime's ranges, such as Day 0, make the DateTime
            /// constructor throw ArgumentOutOfRangeException.
            /// </summary>
            internal ListItem( ScpNativeAPI.Item raw )
            {
                // Assigning a fresh default value first makes the struct definitely assigned,
                // which C# requires before auto-property setters can be used inside a struct
                // constructor.
                this = new ListItem();
                Name = IxdaZoHelper.StringFromNativeUtf8( raw.FileName );
                Size = raw.FileSize;
                if (raw.Hour >= 0 && raw.Min >= 0 && raw.Sec >= 0)
                    LastModified = new DateTime( raw.Year, raw.Month + 1, raw.Day, raw.Hour, raw.Min, raw.Sec );
                else
                    LastModified = new DateTime(raw.Year, raw.Month + 1, raw.Day );

                IsDirectory = raw.IsDirectory != 0;
            }
        }

        /// <summary>
        /// Adds nothing to BaseTransferItem. The arrays are created as TransferItem[] but exposed
        /// as BaseTransferItem[], so storing any other subtype into Details throws
        /// ArrayTypeMismatchException through array covariance.
        /// </summary>
        public class TransferItem : BaseTransferItem
        {

        }

        private readonly ResultType commandType;
        private readonly bool isResumable;
        private readonly ListItem[] listItems;
        private readonly CompletionCode result;
        /// <summary>
        /// Native handle read by the constructor. It is released there unless the transfer is
        /// resumable.
        /// </summary>
        private readonly IntPtr transfer;
        /// <summary>
        /// Native tag, exposed as Id; it is a different value from the transfer handle itself.
        /// </summary>
        private readonly IntPtr transferId;
        private readonly BaseTransferItem[] transferItems;
        private readonly string reply;

        /// <summary>
        /// Every field is filled here from the handle, and the object never calls native code again
        /// afterwards.
        /// </summary>
        internal ScpResult( IntPtr transfer )
        {
            this.transfer = transfer;

            // A zero handle yields FAIL and Empty, and leaves listItems, transferItems and reply
            // null.
            if (transfer == IntPtr.Zero)
            {
                this.result = CompletionCode.FAIL;
                this.commandType = ResultType.Empty;
                this.isResumable = false;
                this.transferId = IntPtr.Zero;
                return;
            }

            // The native short codes are cast straight to the enums, so the numbering on both
            // sides must match.
            this.result = (CompletionCode)ScpNativeAPI.GetTransferResult( this.transfer );
            this.commandType = (ResultType)ScpNativeAPI.GetTransferType( this.transfer );
            this.isResumable = ScpNativeAPI.IsTransferResumable( this.transfer ) != 0;
            this.transferId = ScpNativeAPI.GetTransferTag( this.transfer );

            switch (commandType)
            {
                case ResultType.List:
                    {
                        // A count of zero yields an empty array rather than null.
                        var count = ScpNativeAPI.GetListItemCount( this.transfer );
                        this.listItems = new ListItem[count];

                        for (uint i = 0; i < count; i++)
                        {
                            var ptrItem = ScpNativeAPI.GetListItem( this.transfer, i );
                            // Copies the native record into a managed Item before it is converted.
                            var nativeItem = (ScpNativeAPI.Item)Marshal.PtrToStructure( ptrItem, typeof( ScpNativeAPI.Item ) );
                            this.listItems[i] = new ListItem( nativeItem );
                        }
                    }
                    break;

                // Builds a single item from the transfer's item path and the overall transfer
                // result, rather than from a per-item result.
                case ResultType.NewDir:
                    {
                        this.transferItems = new TransferItem[1];
                        var item = new TransferItem();

                        var itemPath = ScpNativeAPI.GetTransferItemPath( this.transfer );
                        item.Name = IxdaZoHelper.StringFromNativeUtf8( itemPath );
                        item.Result = (CompletionCode)ScpNativeAPI.GetTransferResult( this.transfer );
                        item.IsDirectory = commandType != ResultType.Rename;

                        this.transferItems[0] = item;
                    }
                    break;

                case ResultType.Rename:
                case ResultType.Delete:
                case ResultType.Download:
                case ResultType.Upload:
                case ResultType.Move:
                case ResultType.Copy:
                    {
                        // Rename, Delete, Download, Upload, Move and Copy all report one entry per
                        // item that the native side walked.
                        var count = ScpNativeAPI.GetTransferItemCount( this.transfer );
                        this.transferItems = new TransferItem[count];
                        // Must come before the loop: each getter below reads the current item, and
                        // SeekNextTransferItem at the end of each pass moves on to the next one.
                        ScpNativeAPI.SeekFirstTransferItem( this.transfer );

                        for (uint i = 0; i < count; i++)
                        {
                            var item = new TransferItem();

                            var itemPath = ScpNativeAPI.GetTransferItemPath( this.transfer );
                            item.Name = IxdaZoHelper.StringFromNativeUtf8( itemPath );
                            item.Result = (CompletionCode)ScpNativeAPI.GetTransferItemResult( this.transfer );
                            // Any non-zero item type counts as a directory.
                            item.IsDirectory = ScpNativeAPI.GetTransferItemType( this.transfer ) != 0;

                            this.transferItems[i] = item;

                            ScpNativeAPI.SeekNextTransferItem( this.transfer );
                        }
                    }
                    break;

                case ResultType.Command:
                    {
                        // Only reply is set for Command; List and Details stay null.
                        var ptrReply = ScpNativeAPI.GetReply( this.transfer );
                        this.reply = IxdaZoHelper.StringFromNativeUtf8( ptrReply );
                    }
                    break;
                default:
                    // An unrecognised native type is reported as Empty, but Result, IsResumable
                    // and Id keep the values already read.
                    this.commandType = ResultType.Empty;
                    break;
            }

            // Runs after all reads, because the handle must not be touched once released. A
            // resumable transfer is left allocated, with its handle still held in transfer.
            if (!this.isResumable)
            {
                ScpNativeAPI.ReleaseTransfer( transfer );
            }
        }


        /// <summary>
        /// Returns the same field as IxdaZoCommandType.
        /// </summary>
        public ResultType CommandType
        {
            get
            {
                return this.commandType;
            }
        }

        /// <summary>
        /// Null for List, Command and Empty results.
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
        /// Returns the native tag, not the transfer handle.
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

        /// <summary>
        /// Null unless CommandType is List.
        /// </summary>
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

        /// <summary>
        /// Null unless CommandType is Command.
        /// </summary>
        public string Reply
        {
            get
            {
                return this.reply;
            }
        }

        /// <summary>
        /// Boxes each ListItem into a new interface array; none are filtered out, since ListItem
        /// implements the interface. Returns an empty array instead of null when there is no
        /// listing.
        /// </summary>
        public IIxdaZoResultListItem[] GetList()
        {
            var list = this.List;
            if (list != null)
            {
                return list.OfType<IIxdaZoResultListItem>().ToArray();
            }

            return new IIxdaZoResultListItem[0];
        }
    }
}
