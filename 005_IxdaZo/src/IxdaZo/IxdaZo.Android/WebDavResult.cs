/*
 * Wraps a finished native WebDAV transfer pointer in a managed result by copying everything out in
 * the constructor. The native result and type codes decide what is copied. Listings yield
 * directory entries, NewDir and IsConnected yield one path item, and file operations yield a
 * cursor walk over all items. Non-resumable transfers are released at the end of construction, and
 * resumable ones are left unreleased. Afterwards the object is read-only, and exactly one of
 * Details or List is filled for recognised types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace IxdaZo
{
    public class WebDavResult: IIxdaZoResult
    {
        /// <summary>
        /// Set only for file-operation results; otherwise it stays IntPtr.Zero.
        /// </summary>
        readonly IntPtr buffer;
        readonly ResultType commandType;
        readonly Boolean isResumable;
        readonly ListItem[] listItems;
        readonly CompletionCode result;
        readonly IntPtr transfer;
        /// <summary>
        /// The native tag of the transfer, exposed as Id; zero when no transfer was given.
        /// </summary>
        readonly IntPtr transferId;
        readonly BaseTransferItem[] transferItems;

        internal WebDavResult(IntPtr transfer)
        {
            this.transfer = transfer;
            // A zero pointer yields FAIL with the Empty type and returns early, so no native call
            // or release receives a null transfer.
            if (transfer == IntPtr.Zero)
            {
                this.result = CompletionCode.FAIL;
                this.commandType = ResultType.Empty;
                this.isResumable = false;
                this.transferId = IntPtr.Zero;
                return;
            }
            else
            {
                // Native 16-bit codes are cast directly, so they must match the CompletionCode and
                // ResultType numbering.
                this.result = (CompletionCode)WebDavNativeAPI.GetTransferResult(transfer);
                this.commandType = (ResultType)WebDavNativeAPI.GetTransferType(transfer);
                this.isResumable = WebDavNativeAPI.IsTransferResumable(transfer) != 0;
                this.transferId = WebDavNativeAPI.GetTransferTag(transfer);

                switch (this.commandType)
                {
                    // For a count of 3, three Items are marshalled from indexes 0, 1 and 2, and
                    // Details stays null.
                    case ResultType.List:
                        UInt32 itemsCount = WebDavNativeAPI.GetListItemCount(this.transfer);
                        
                        this.listItems = new ListItem[itemsCount];
                        for (UInt32 i = 0; i < itemsCount; ++i)
                        {
                            WebDavNativeAPI.Item raw = (WebDavNativeAPI.Item)Marshal.PtrToStructure(WebDavNativeAPI.GetListItem(this.transfer, i), typeof(WebDavNativeAPI.Item));
                            this.listItems[i] = new ListItem(raw);
                        }
                        break;
                    case ResultType.NewDir:
                    case ResultType.IsConnected:
                        // NewDir and IsConnected report one item whose result is the whole
                        // transfer's result and which is always marked as a directory.
                        this.transferItems = new TransferItem[1];
                        TransferItem trPath = new TransferItem();
                        IntPtr strPtr = WebDavNativeAPI.GetTransferItemPath(this.transfer);
                
                        trPath.Name = IxdaZoHelper.StringFromNativeUtf8(strPtr);
                        trPath.Result = (CompletionCode)WebDavNativeAPI.GetTransferResult(this.transfer);
                        trPath.IsDirectory = true;

                        this.transferItems[0] = trPath;
                        break;

                    case ResultType.Rename:
                    case ResultType.Delete:
                    case ResultType.Download:
                    case ResultType.Upload:
                    case ResultType.Move:
                    case ResultType.Copy:
                        // File operations walk the native item cursor. After
                        // SeekFirstTransferItem, each pass reads the current item's path, result
                        // and type and then advances, so the reads and the seek must keep this
                        // order.
                        this.buffer = WebDavNativeAPI.GetTransferBuffer(transfer);
                        UInt32 transferItemCount = WebDavNativeAPI.GetTransferItemCount(transfer);

                        this.transferItems = new WebDavResult.TransferItem[transferItemCount];
                        WebDavNativeAPI.SeekFirstTransferItem(transfer);
                        for (var i = 0; i < (long)transferItemCount; ++i) // add cast to avoid warning
                        {
                            WebDavResult.TransferItem item = new WebDavResult.TransferItem();

                            IntPtr path = WebDavNativeAPI.GetTransferItemPath(transfer);

                            item.Name = IxdaZoHelper.StringFromNativeUtf8(path);
                            item.Result = (CompletionCode)WebDavNativeAPI.GetTransferItemResult(transfer);
                            // Any nonzero native item type counts as a directory.
                            item.IsDirectory = WebDavNativeAPI.GetTransferItemType(transfer) != 0;

                            this.transferItems[i] = item;
                            WebDavNativeAPI.SeekNextTransferItem(transfer);
                        }
                        break;
                    default:
                        // Unrecognised types, such as EmptyTrash or Command, become Empty, leaving
                        // both Details and List null.
                        this.commandType = ResultType.Empty;
                        break;
                }
            }

            // Resumable transfers are left unreleased here, and the zero-pointer path never
            // reaches this line.
            if (!this.isResumable)
                WebDavNativeAPI.ReleaseTransfer(transfer);
        }

        /// <summary>
        /// Returns the same value as IxdaZoCommandType.
        /// </summary>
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

        public IntPtr Id
        {
            get
            {
                return this.transferId;
            }
        }

        public Boolean IsResumable
        {
            get
            {
                return this.isResumable;
            }
        }

        /// <summary>
        /// Null unless the type is List.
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
        /// The native transfer buffer; IntPtr.Zero unless the type is a file operation.
        /// </summary>
        internal IntPtr Buffer
        {
            get
            {
                return this.buffer;
            }
        }

        /// <summary>
        /// A null list gives an empty array; otherwise each ListItem is boxed into the interface
        /// array, keeping the same order.
        /// </summary>
        public IIxdaZoResultListItem[] GetList()
        {
            ListItem[] list = this.List;

            if (list != null)
                return list.OfType<IIxdaZoResultListItem>().ToArray();

            return new IIxdaZoResultListItem[] {};
        }

        /// <summary>
        /// Managed copy of one native Item, filled once in its constructor.
        /// </summary>
        public struct ListItem : IIxdaZoResultListItem
        {
            /// <summary>
            /// Chaining to this() zeroes every auto-property backing field first, which older C#
            /// requires before setters run in a struct constructor.
            /// </summary>
            internal ListItem(WebDavNativeAPI.Item raw) : this()
            {
                // A null name pointer becomes String.Empty rather than null.
                if (raw.FileName != IntPtr.Zero)
                {
                    this.FileName = IxdaZoHelper.StringFromNativeUtf8(raw.FileName); 
                }
                else
                {
                    this.FileName = String.Empty;
                }

                this.FileSize = raw.FileSize;

                if (raw.LastModified != IntPtr.Zero)
                {
                    // The date is read as ANSI, unlike the UTF-8 file name, and parsed with the
                    // culture-invariant RFC 1123 pattern "r", so the null provider does not
                    // matter.
                    string strLastModified = Marshal.PtrToStringAnsi(raw.LastModified);

                    try
                    {
                        this.LastModified = DateTime.ParseExact(strLastModified, "r", null);
                    }
                    catch (FormatException)
                    {
                        // An unparseable date becomes DateTime.MinValue, the same value a missing
                        // date gets.
                        this.LastModified = default(DateTime);
                    }
                }
                else
                {
                    this.LastModified = default(DateTime);
                }

                this.IsDirectory = raw.IsDirectory != 0;
            }

            public String FileName
            {
                get;
                private set;
            }

            public Int64 FileSize
            {
                get;
                private set;
            }

            public Boolean IsDirectory
            {
                get;
                private set;
            }

            public DateTime LastModified
            {
                get;
                private set;
            }

            /// <summary>
            /// Name and Size forward to FileName and FileSize to satisfy the interface.
            /// </summary>
            public String Name
            {
                get
                {
                    return this.FileName;
                }
            }

            public Int64 Size
            {
                get
                {
                    return this.FileSize;
                }
            }
        }

        /// <summary>
        /// Adds no members; the WebDavResult constructor sets the Name, Result and IsDirectory
        /// inherited from BaseTransferItem.
        /// </summary>
        public class TransferItem: BaseTransferItem
        {

        }
    }
}
