namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The entry overrides of the selected data source, as it returned them.
    /// </summary>
    public static class ConnectionOverrideCache
    {
        public static string Overrides { get; set; }

        public static string Content { get; set; }
    }
}
