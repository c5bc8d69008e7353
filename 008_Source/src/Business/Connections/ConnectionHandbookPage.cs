using System;

namespace Daldevel.RemoteDesktopManager.Business.Connections
{
    public class ConnectionHandbookPage
    {
        public string ID { get; set; }
        public Guid ConnectionID { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
    }
}
