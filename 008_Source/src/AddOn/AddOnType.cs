namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// What an add-on adds to the application.
    /// </summary>
    public enum AddOnType
    {
        Session,
        VPN,
        Import,
        SessionTool,
        ApplicationTool,
        DataSource,
        DataEntry
    }
}
