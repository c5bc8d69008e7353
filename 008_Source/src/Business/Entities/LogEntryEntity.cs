using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class LogEntryEntity
    {
        public Guid ID { get; set; }
        public Guid ConnectionID { get; set; }
        public string Message { get; set; }
        public string UserName { get; set; }
    }
}
