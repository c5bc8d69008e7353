namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>The team-server versions from which a feature is there.</summary>
    public static class RDMSVersion
    {
        public const string Version43 = "4.3";

        public const string Version51 = "5.1";
    }
}
