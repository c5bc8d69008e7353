using System;
using System.Runtime.InteropServices;

namespace IxdaZo
{
    /// <summary>
    /// Bindings of the Google Drive functions of the native IxdaZo library.
    /// </summary>
    internal static class GoogleDriveNativeAPI
    {
        [DllImport("IxdaZo", EntryPoint = "GoogleDriveAbort", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Abort(IntPtr context, IntPtr transfer);

        [DllImport("IxdaZo", EntryPoint = "GoogleDriveAddItem", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr AddItem(IntPtr context, IntPtr itemId, IntPtr itemName);

        [DllImport("IxdaZo", EntryPoint = "GoogleDriveAddItemResume", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr AddItemResume(IntPtr context, IntPtr path);

        [DllImport("IxdaZo", EntryPoint = "GoogleDriveAddLocalItem", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr AddLocalItem(IntPtr context, IntPtr localPath, IntPtr itemName);

        [DllImport("IxdaZo", EntryPoint = "GoogleDriveChangeIncludeTeamDrivesTo", CallingConvention = CallingConvention.Cdecl)]
        public static extern void ChangeIncludeTeamDrivesTo(IntPtr context, [MarshalAs(UnmanagedType.U1)] bool includeTeamDrives);

        [DllImport("IxdaZo", EntryPoint = "GoogleDriveConnect", CallingConvention = CallingConvention.Cdecl)]
        public static extern short Connect(IntPtr context);

        [DllImport("IxdaZo", EntryPoint = "GoogleDriveCopy", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr Copy(IntPtr context, IntPtr destination, byte mode);

        [DllImport("IxdaZo", EntryPoint = "GoogleDriveNew", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr CreateContext(ushort handle, CallbackFromNative callback, [MarshalAs(UnmanagedType.U1)] bool conflictDetectionMode, [MarshalAs(UnmanagedType.U1)] bool includeTeamDrives);

        [DllImport("IxdaZo", EntryPoint = "GoogleDriveDelete", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr Delete(IntPtr context);

        [DllImport("IxdaZo", EntryPoint = "GoogleDriveDisconnect", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Disconnect(IntPtr context);

        [DllImport("IxdaZo", EntryPoint = "GoogleDriveEmptyTrash", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr EmptyTrash(IntPtr context);

        [DllImport("IxdaZo", EntryPoint = "GoogleDriveGenerateCodeVerifier", CallingConvention = CallingConvention.Cdecl)]
        public static extern void GenerateCodeVerifier(IntPtr buffer, uint size);

        [DllImport("IxdaZo", EntryPoint = "GoogleDriveGet", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr Get(IntPtr context, IntPtr destination, byte mode);

        [DllImport("IxdaZo", EntryPoint = "GoogleDriveGetFolder", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetFolder(IntPtr context, IntPtr destination, byte mode);

        [DllImport("IxdaZo", EntryPoint = "GoogleDriveGetRefreshToken", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetRefreshToken(IntPtr context);

        [DllImport("IxdaZo", EntryPoint = "GoogleDriveGetToMem", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetToMem(IntPtr context, IntPtr buffer, uint size, IntPtr itemId);

        [DllImport("IxdaZo", EntryPoint = "GoogleDriveMove", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr Move(IntPtr context, IntPtr destination, IntPtr previousParent, byte mode);

        [DllImport("IxdaZo", EntryPoint = "GoogleDriveNewDir", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr NewDir(IntPtr context, IntPtr name, IntPtr parentId, byte mode);

        [DllImport("IxdaZo", EntryPoint = "GoogleDrivePauseTransfer", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr PauseTransfer(IntPtr context, IntPtr transfer);

        [DllImport("IxdaZo", EntryPoint = "GoogleDrivePut", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr Put(IntPtr context, IntPtr destination, byte mode);

        [DllImport("IxdaZo", EntryPoint = "GoogleDrivePutFolder", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr PutFolder(IntPtr context, IntPtr destination, byte mode);

        [DllImport("IxdaZo", EntryPoint = "GoogleDrivePutFromMem", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr PutFromMem(IntPtr context, IntPtr name, IntPtr parentId, IntPtr buffer, uint size, byte mode);

        [DllImport("IxdaZo", EntryPoint = "GoogleDriveQueryList", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr QueryList(IntPtr context, IntPtr parentId, [MarshalAs(UnmanagedType.U1)] bool sharedWithMe);

        [DllImport("IxdaZo", EntryPoint = "GoogleDriveRelease", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Release(IntPtr context);

        [DllImport("IxdaZo", EntryPoint = "GoogleDriveRename", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr Rename(IntPtr context, IntPtr itemId, IntPtr newName, IntPtr parentId, byte mode, [MarshalAs(UnmanagedType.U1)] bool isDirectory);

        [DllImport("IxdaZo", EntryPoint = "GoogleDriveResume", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr Resume(IntPtr context, IntPtr transfer, [MarshalAs(UnmanagedType.U1)] bool isOverwrite);

        [DllImport("IxdaZo", EntryPoint = "GoogleDriveTransferContextGetItemNameIndex", CallingConvention = CallingConvention.Cdecl)]
        public static extern int TransferContextGetItemNameIndex(IntPtr transfer);

        [DllImport("IxdaZo", EntryPoint = "GoogleDriveUnpauseTransfer", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr UnpauseTransfer(IntPtr context, IntPtr transfer);

        [DllImport("IxdaZo", EntryPoint = "TransferContextGetBuffer", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetTransferBuffer(IntPtr transfer);

        [DllImport("IxdaZo", EntryPoint = "TransferContextGetItemCount", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GetTransferItemCount(IntPtr transfer);

        [DllImport("IxdaZo", EntryPoint = "TransferContextGetItemPath", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetTransferItemPath(IntPtr transfer);

        [DllImport("IxdaZo", EntryPoint = "TransferContextGetItemResult", CallingConvention = CallingConvention.Cdecl)]
        public static extern short GetTransferItemResult(IntPtr transfer);

        [DllImport("IxdaZo", EntryPoint = "TransferContextGetItemType", CallingConvention = CallingConvention.Cdecl)]
        public static extern short GetTransferItemType(IntPtr transfer);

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

        [DllImport("IxdaZo", EntryPoint = "TransferContextIsResumable", CallingConvention = CallingConvention.Cdecl)]
        public static extern byte IsTransferResumable(IntPtr transfer);

        [DllImport("IxdaZo", EntryPoint = "TransferContextRelease", CallingConvention = CallingConvention.Cdecl)]
        public static extern void ReleaseTransfer(IntPtr transfer);

        [DllImport("IxdaZo", EntryPoint = "TransferContextSeekFirstItem", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SeekFirstTransferItem(IntPtr transfer);

        [DllImport("IxdaZo", EntryPoint = "TransferContextSeekNextItem", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SeekNextTransferItem(IntPtr transfer);

        [DllImport("IxdaZo", EntryPoint = "GoogleDriveGetListItemCount", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GetListItemCount(IntPtr transfer);

        [DllImport("IxdaZo", EntryPoint = "GoogleDriveGetListItem", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetListItem(IntPtr transfer, uint index);

        [DllImport("IxdaZo", EntryPoint = "GoogleDriveGetListItemId", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetListItemId(IntPtr transfer, uint index);

        /// <summary>
        /// A listed item as the library keeps it (the month counts from 0).
        /// </summary>
        public struct Item
        {
            public IntPtr FileName;
            public long FileSize;
            public short Year;
            public sbyte Month;
            public sbyte Day;
            public sbyte Hour;
            public sbyte Min;
            public sbyte Sec;
            public byte Dummy;
            public byte IsDirectory;
        }
    }
}
