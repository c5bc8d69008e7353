namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The kinds of local drives a remote desktop redirects (the value an .rdp file writes after "drivestoredirect:s:*:").
    /// </summary>
    public enum RemoteDriveType
    {
        All = 0,
        Drive = 1
    }
}
