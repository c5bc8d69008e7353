using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A named set of entries opened together.
    /// </summary>
    public class ConnectionPlayList
    {
        public ConnectionPlayList()
        {
            List = new ConnectionPlayListItem[0];
        }

        public ConnectionPlayList(string name, ConnectionPlayListItem[] list)
        {
            Name = name;
            List = list.Select(i => new ConnectionPlayListItem(i.DataSourceID, i.ConnectionID, i.GroupMain)).ToArray();
        }

        public ConnectionPlayList(string name, Connection[] connections)
            : this(name, connections.Select(c => new ConnectionPlayListItem(c.DataSourceID, c.ID, c.GroupMain)).ToArray())
        {
        }

        public string Description { get; set; }

        public string Image { get; set; }

        public string ImageMD5 { get; set; }

        public ConnectionPlayListItem[] List { get; set; }

        public string Name { get; set; }

        public int WaitTime { get; set; }
    }
}
