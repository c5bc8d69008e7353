/*
 * Adds remote-to-remote Copy to IIxdaZoClient, shaped like Move: a source path or paths, a
 * destination directory and a transfer mode.
 */
using System;

namespace IxdaZo
{
    public interface IIxdaZoRemoteCopyClient : IIxdaZoClient, IBaseIxdaZoClient
    {
        IntPtr Copy(String remotePath, String remoteDestinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL);
        IntPtr Copy(String[] remotePaths, String remoteDestinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL);
    }
}
