namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The member of ConnectionOverrideManager (A0/A.cs) that the option manager sets at load: the user's local
    /// entry overrides, as saved in the option extension.
    /// </summary>
    internal static class ConnectionOverrideManager
    {
        public static string LocalOverrideString { get; set; }
    }
}
