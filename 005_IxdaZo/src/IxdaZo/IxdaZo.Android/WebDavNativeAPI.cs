 /*
  * P/Invoke bindings to cdecl entry points of the native IxdaZo library for a WebDAV client and
  * its transfer contexts. Two kinds of handle flow through them. The context pointer from
  * CreateContext is taken by the WebDav* calls, and the transfer pointers returned by operation
  * calls are taken by the TransferContext* calls. Copy, Delete, Get, Move and Put take no source
  * path; AddItem is the entry that pairs a path with the context. A transfer's items are read
  * through a cursor: first SeekFirstTransferItem, then the item getters, then
  * SeekNextTransferItem, as WebDavResult does.
  */
 using System;
 using System.Runtime.InteropServices;

namespace IxdaZo
{
    class WebDavNativeAPI
    {
        /// <summary>
        /// Aborts one transfer within this context; TerminateTransfer instead takes only the
        /// transfer pointer.
        /// </summary>
        [DllImport("IxdaZo", EntryPoint = "WebDavAbort", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void Abort(IntPtr context, IntPtr transfer);

        /// <summary>
        /// Paths cross as raw IntPtr values, so the caller must supply native string memory that
        /// stays valid for the call.
        /// </summary>
        [DllImport("IxdaZo", EntryPoint = "WebDavAddItem", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr AddItem(IntPtr context, IntPtr sourcePath, Byte isRemote);

        /// <summary>
        /// Returns a 16-bit status value rather than a transfer pointer.
        /// </summary>
        [DllImport("IxdaZo", EntryPoint = "WebDavConnect", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int16 Connect(IntPtr context);

        /// <summary>
        /// Copy, Move, Get and Put share one shape: a context, a destination directory pointer and
        /// a mode byte, returning a transfer pointer.
        /// </summary>
        [DllImport("IxdaZo", EntryPoint = "WebDavCopy", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr Copy(IntPtr context, IntPtr destinationDir, Byte mode);

        /// <summary>
        /// transferChannelCount is a Byte, so counts above 255 cannot be expressed. The callback
        /// delegate must stay referenced while native code holds it.
        /// </summary>
        [DllImport("IxdaZo", EntryPoint = "WebDavNew", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr CreateContext(UInt16 handle, CallbackFromNative callback, Byte transferChannelCount);

        /// <summary>
        /// Takes only the context and returns a transfer pointer.
        /// </summary>
        [DllImport("IxdaZo", EntryPoint = "WebDavDelete", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr Delete(IntPtr context);

        [DllImport("IxdaZo", EntryPoint = "WebDavDisconnect", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void Disconnect(IntPtr context);

        [DllImport("IxdaZo", EntryPoint = "WebDavGet", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr Get(IntPtr context, IntPtr destinationDir, Byte mode);

        /// <summary>
        /// Reads sourcePath into a caller-supplied buffer of bufferSize bytes; PutFromMem orders
        /// its arguments differently.
        /// </summary>
        [DllImport("IxdaZo", EntryPoint = "WebDavGetToMem", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetToMem(IntPtr context, IntPtr buffer, UInt32 bufferSize, IntPtr sourcePath);

        /// <summary>
        /// Takes no context or transfer argument.
        /// </summary>
        [DllImport("IxdaZo", EntryPoint = "WebDavGetHomeDir", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetHomeDir();

        /// <summary>
        /// Returns a pointer to an Item for an index from 0 up to GetListItemCount minus one;
        /// WebDavResult marshals it into Item.
        /// </summary>
        [DllImport("IxdaZo", EntryPoint = "WebDavGetListItem", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetListItem(IntPtr transfer, UInt32 index);

        [DllImport("IxdaZo", EntryPoint = "WebDavGetListItemCount", CallingConvention = CallingConvention.Cdecl)]
        internal static extern UInt32 GetListItemCount(IntPtr transfer);

        /// <summary>
        /// This call and GetTransferSize return signed 64-bit values for a transfer pointer.
        /// </summary>
        [DllImport("IxdaZo", EntryPoint = "TransferContextGetProgress", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int64 GetTransferProgress(IntPtr transfer);

        /// <summary>
        /// WebDavResult casts this 16-bit result to CompletionCode, and casts the type code below
        /// to ResultType.
        /// </summary>
        [DllImport("IxdaZo", EntryPoint = "TransferContextGetResult", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int16 GetTransferResult(IntPtr transfer);

        [DllImport("IxdaZo", EntryPoint = "TransferContextGetSize", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int64 GetTransferSize(IntPtr transfer);

        /// <summary>
        /// WebDavResult exposes this tag pointer as the result's Id.
        /// </summary>
        [DllImport("IxdaZo", EntryPoint = "TransferContextGetTag", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetTransferTag(IntPtr transfer);

        [DllImport("IxdaZo", EntryPoint = "TransferContextGetType", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int16 GetTransferType(IntPtr transfer);

        [DllImport("IxdaZo", EntryPoint = "WebDavIsConnected", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr IsConnected(IntPtr context, IntPtr item);

        /// <summary>
        /// Nonzero means resumable, and WebDavResult then leaves the transfer unreleased.
        /// </summary>
        [DllImport("IxdaZo", EntryPoint = "TransferContextIsResumable", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Byte IsTransferResumable(IntPtr transfer);

        [DllImport("IxdaZo", EntryPoint = "WebDavMove", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr Move(IntPtr context, IntPtr destinationDir, Byte mode);

        [DllImport("IxdaZo", EntryPoint = "WebDavNewCollection", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr NewDir(IntPtr context, IntPtr remotePath);

        [DllImport("IxdaZo", EntryPoint = "WebDavPut", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr Put(IntPtr context, IntPtr destinationDir, Byte mode);

        /// <summary>
        /// The destination path comes first, then the buffer and its size, unlike GetToMem.
        /// </summary>
        [DllImport("IxdaZo", EntryPoint = "WebDavPutFromMem", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr PutFromMem(IntPtr context, IntPtr destPath, IntPtr buffer, UInt32 bufferSize);

        [DllImport("IxdaZo", EntryPoint = "WebDavQueryList", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr QueryList(IntPtr context, IntPtr item);

        [DllImport("IxdaZo", EntryPoint = "WebDavRelease", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void Release(IntPtr context);

        /// <summary>
        /// WebDavResult calls this only when the transfer is not resumable.
        /// </summary>
        [DllImport("IxdaZo", EntryPoint = "TransferContextRelease", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ReleaseTransfer(IntPtr transfer);

        [DllImport("IxdaZo", EntryPoint = "WebDavRename", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr Rename(IntPtr context, IntPtr remotePath, IntPtr newItemName, Byte mode);

        [DllImport("IxdaZo", EntryPoint = "WebDavSetTransferBufferSize", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SetTransferBufferSize(IntPtr context, UInt32 size);


        /// <summary>
        /// WebDavResult reads this only for Rename, Delete, Download, Upload, Move and Copy
        /// results.
        /// </summary>
        [DllImport("IxdaZo", EntryPoint = "TransferContextGetBuffer", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetTransferBuffer(IntPtr transfer);

        [DllImport("IxdaZo", EntryPoint = "TransferContextGetItemCount", CallingConvention = CallingConvention.Cdecl)]
        internal static extern UInt32 GetTransferItemCount(IntPtr transfer);

        /// <summary>
        /// The item getters here read whichever item the seek cursor currently points at.
        /// </summary>
        [DllImport("IxdaZo", EntryPoint = "TransferContextGetItemPath", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetTransferItemPath(IntPtr transfer);

        [DllImport("IxdaZo", EntryPoint = "TransferContextGetItemResult", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int16 GetTransferItemResult(IntPtr transfer);

        [DllImport("IxdaZo", EntryPoint = "TransferContextGetItemType", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int16 GetTransferItemType(IntPtr transfer);

        /// <summary>
        /// Takes the context, an existing transfer pointer and an overwrite flag byte, and returns
        /// a transfer pointer.
        /// </summary>
        [DllImport("IxdaZo", EntryPoint = "WebDavResume", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr Resume(IntPtr context, IntPtr transfer, Byte isOverwrite);

        [DllImport("IxdaZo", EntryPoint = "WebDavPauseTransfer", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr PauseTransfer(IntPtr context, IntPtr transfer);

        [DllImport("IxdaZo", EntryPoint = "WebDavUnpauseTransfer", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr UnpauseTransfer(IntPtr context, IntPtr transfer);

        /// <summary>
        /// Must be called before the first item read; each SeekNextTransferItem call then advances
        /// by one item.
        /// </summary>
        [DllImport("IxdaZo", EntryPoint = "TransferContextSeekFirstItem", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SeekFirstTransferItem(IntPtr transfer);

        [DllImport("IxdaZo", EntryPoint = "TransferContextSeekNextItem", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SeekNextTransferItem(IntPtr transfer);

        /// <summary>
        /// Named TerminateTransfer here, although the native entry point is TransferContextAbort.
        /// </summary>
        [DllImport("IxdaZo", EntryPoint = "TransferContextAbort", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void TerminateTransfer(IntPtr transfer);

        /// <summary>
        /// No StructLayout attribute is needed because C# structs default to sequential layout, so
        /// the field order must match the native structure. Strings arrive as pointers with
        /// separate 16-bit lengths.
        /// </summary>
        internal struct Item
        {
            public IntPtr FileName;
            public IntPtr DisplayName;
            public IntPtr LastModified;
            public Int64 FileSize;
            public Int16 FileNameLength;
            public Int16 DisplayNameLength;
            public Int16 LastModifiedLength;
            /// <summary>
            /// WebDavResult treats any nonzero value as a directory.
            /// </summary>
            public Byte IsDirectory;
        }
    }
}
