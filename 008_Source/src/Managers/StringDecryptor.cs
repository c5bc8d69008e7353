using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The table of log strings the build kept apart from the code, read by index: the strings of the indexes the code
    /// reads (stopwatch names, log labels and the separators its messages are joined with); any other index reads as
    /// an empty string.
    /// </summary>
    public static class StringDecryptor
    {
        private static readonly Dictionary<int, string> strings = new Dictionary<int, string>
        {
            { 13219, "LoadConnectionOverrides" },
            { 13274, "LoadDataSource" },
            { 13333, "ConnectDataSource" },
            { 13406, "GetDataSourceSettings" },
            { 13471, "\r\n\r\n{0}" },
            { 13486, ": " },
            { 13491, ": " },
            { 13500, "Unknown" },
            { 13507, "GetConnections" },
            { 13536, "LoadCachedConnections" },
            { 13573, "LoadConnectionTree" },
            { 13606, "Offline mode: " },
            { 13677, "Data source offline mode: " },
            { 13776, "Data source settings offline mode: {0}" },
            { 13891, "Security offline mode: " },
        };

        public static string Get(int index)
        {
            string value;
            return strings.TryGetValue(index, out value) ? value : string.Empty;
        }
    }
}
