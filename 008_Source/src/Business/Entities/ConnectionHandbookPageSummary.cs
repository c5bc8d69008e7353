using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class ConnectionHandbookPageSummary
    {
        public Guid ID { get; set; }
        public string Title { get; set; }
    }
}
