/*
 * Lists the file transfer modes, which take the implicit values 0, 1 and 2.
 */
namespace IxdaZo
{
    public enum TransferMode
    {
        TRANSFER_MODE_NORMAL,
        TRANSFER_MODE_DETECT_CONFLICTS,
        TRANSFER_MODE_OVERWRITE
    }
}
