/*
 * Operation kinds 0 to 11 in declaration order. WebDavResult casts native type codes onto them, so
 * reordering breaks that mapping.
 */
namespace IxdaZo
{
    public enum ResultType
    {
        Empty,
        List,
        Rename,
        NewDir,
        Delete,
        Download,
        Upload,
        Move,
        Copy,
        IsConnected,
        EmptyTrash,
        Command
    }
}
