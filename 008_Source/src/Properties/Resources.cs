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
    }
}
