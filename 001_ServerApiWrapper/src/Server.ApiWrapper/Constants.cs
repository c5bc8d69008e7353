namespace Daldevel.Server.ApiWrapper
{
    public static class Constants
    {
        /// <summary>
        /// Appended to the host of an entry that is opened in view-only mode.
        /// </summary>
        public const string ViewOnlyConnectionSuffix = "#viewonly";
    }
}
