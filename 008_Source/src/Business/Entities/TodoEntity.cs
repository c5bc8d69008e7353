using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class TodoEntity
    {
        public Guid ID { get; set; }
        public Guid ConnectionID { get; set; }
        public string Description { get; set; }
    }
}
