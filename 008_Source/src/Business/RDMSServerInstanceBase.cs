namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// One installed team server: its database, its version and the ways its users may log in.
    /// </summary>
    public class RDMSServerInstanceBase
    {
        public bool AllowLoginEmail { get; set; }

        public bool AuthenticationWithDatabase { get; set; }

        public bool AuthenticationWithDomain { get; set; }

        public bool AuthenticationWithLocalMachine { get; set; }

        public bool AuthenticationWithMembership { get; set; }

        public string ConnectionString { get; set; }

        /// <summary>The most users its licence allows; negative for no limit.</summary>
        public int MaxUserCount { get; set; }

        public string Version { get; set; }
    }
}
