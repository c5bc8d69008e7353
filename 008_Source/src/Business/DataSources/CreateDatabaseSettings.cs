namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// The choices made when a new database is created, applied to its root entry and data-source settings.
    /// </summary>
    public class CreateDatabaseSettings
    {
        public bool IsLockedDownByDefault { get; set; }

        public bool AllowSubConnection { get; set; }

        public bool AllowVirtualGroups { get; set; }

        public bool AllowLocalPasswordTemplates { get; set; }

        public bool AllowLocalTemplates { get; set; }
    }
}
