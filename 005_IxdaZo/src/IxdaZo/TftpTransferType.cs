namespace IxdaZo
{
    /// <summary>
    /// Direction of a TFTP item (the isRemote byte of TftpAddItem: a download names a remote path).
    /// </summary>
    public enum TftpTransferType
    {
        UPLOAD = 0,
        DOWNLOAD = 1
    }
}
