namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Characters escaped in the MySQL statements built from names and passwords.
    /// </summary>
    public static class Constants
    {
        public const string BackSlashCharacter = "\\";

        public const string SingleQuote = "'";

        public const string SingleQuoteReplacement = "''";

        public const string BackQuote = "`";

        public const string BackQuoteReplacement = "``";
    }
}
