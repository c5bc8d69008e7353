using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// One entry of a play list: the data source, the entry and its group.
    /// </summary>
    public class ConnectionPlayListItem
    {
        public ConnectionPlayListItem()
        {
        }

        public ConnectionPlayListItem(Guid dataSourceID, Guid connectionID, string groupMain)
        {
            DataSourceID = dataSourceID;
            ConnectionID = connectionID;
            GroupMain = groupMain;
        }

        public Guid ConnectionID { get; set; }

        public Guid DataSourceID { get; set; }

        public string GroupMain { get; set; }
    }
}
