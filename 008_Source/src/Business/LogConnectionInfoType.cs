namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The kind of activity-log entry kept while offline, to be logged when back online.
    /// </summary>
    public enum LogConnectionInfoType
    {
        ConnectionOpened,
        ConnectionClosed,
        ConnectionInformation,
        CredentialSentToPlugin,
        MacroScriptToolExecution,
        VPNOpened,
        VPNClosed
    }
}
