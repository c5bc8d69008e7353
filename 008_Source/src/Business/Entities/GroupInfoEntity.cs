using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class GroupInfoEntity
    {
        public Guid ID { get; set; }
        public string Name { get; set; }
    }
}
