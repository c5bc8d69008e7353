using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The entry filters a data source applies when it loads.
    /// </summary>
    public class ConnectionFilters
    {
        public List<string> Items { get; } = new List<string>();

        public bool HasFilters => Items.Count > 0;
    }
}
