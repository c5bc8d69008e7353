/*
 * File-transfer client contract that extends IBaseIxdaZoClient with events and remote file
 * operations. Each operation returns an IntPtr transfer handle. Progress handlers receive that
 * same key, and GetCompletedTransfer, Abort and PeekTransferProgress take it. Prompt events return
 * values back: FileExist returns a FileExistsResponse, and NeedPassword, NeedKeyPassword and
 * NeedProxyPassword return a SecretString.
 */
using System;
namespace IxdaZo
{
    public interface IIxdaZoClient : IBaseIxdaZoClient
    {
        // Events
        event EventHandler Completed;

        event EventHandler Connected;

        event EventHandler Disconnected;

        /// <summary>
        /// A FileExist handler receives the conflicting file name, and its return value chooses
        /// skip, abort or overwrite.
        /// </summary>
        event FileExistsEventHandler FileExist;

        event LogEventHandler Log;

        event NeedSecretStringHandler NeedKeyPassword;

        event NeedSecretStringHandler NeedPassword;

        event NeedSecretStringHandler NeedProxyPassword;

        event MultiProgressEventHandler Progress;

        event SshServerAuthenticationHandler SshServerAuthentication;

        event SslCertificateVerifyHandler SslCertificateVerify;

        // Properties
        String Host { get; }
        Int32 Port { get; }
        Int32 TransferChannelCount { get; }

        IntPtr Delete(String remotePath);
        IntPtr Delete(String[] remotePaths);
        /// <summary>
        /// The single-path and array overloads share the destination directory and default to
        /// TRANSFER_MODE_NORMAL.
        /// </summary>
        IntPtr Download(String remotePath, String destinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL);
        IntPtr Download(String[] remotePaths, String destinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL);
        IntPtr List(String path);
        IntPtr Move(String remotePath, String remoteDestinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL);
        IntPtr Move(String[] remotePaths, String remoteDestinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL);
        IntPtr NewDir(String path);
        /// <summary>
        /// Rename takes the new name, not a destination path.
        /// </summary>
        IntPtr Rename(String path, String newName, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL);
        IntPtr Upload(String path, String remoteDestinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL);
        IntPtr Upload(String[] paths, String remoteDestinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL);
    }
}
