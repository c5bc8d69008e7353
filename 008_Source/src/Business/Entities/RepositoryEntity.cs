using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class RepositoryEntity
    {
        public Guid ID { get; set; }
        public string Name { get; set; }
    }
}
