namespace Daldevel.RemoteDesktopManager.Properties
{
    /// <summary>
    /// The names of the application's images.
    /// </summary>
    public static class Resources
    {
        public static string DashboardXmlLarge => "DashboardXmlLarge";

        public static string DataSourceXMLLarge => "DataSourceXMLLarge";

        public static string DataSourceXMLSmall => "DataSourceXMLSmall";

        public static string TYP_FORM_SESSION_SOURCE_UNKNOWN => "Unknown data source type";

        public static string Application48x48 => "Application48x48";

        public static string ApplicationLarge => "ApplicationLarge";

        public static string ApplicationSmall => "ApplicationSmall";

        public static string ApplicationVault48x48 => "ApplicationVault48x48";

        public static string ApplicationVaultLarge => "ApplicationVaultLarge";

        public static string ApplicationVaultSmall => "ApplicationVaultSmall";

        public static string Header => "Header";

        public static class Strings
        {
            public static string CurrentApplication_Application => "Application";
        }
    }
}
