using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class ConnectionHandbookPageHistory
    {
        public string ID { get; set; }
        public Guid PageID { get; set; }
        public string Title { get; set; }
    }
}
