namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The kinds of application tools: built into the application or added by an add-on.
    /// </summary>
    public enum ApplicationToolConnectionType
    {
        Custom,
        AddOn
    }
}
