using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class UserSecurityEntity
    {
        public Guid ID { get; set; }
        public string Name { get; set; }
        public bool IsAdministrator { get; set; }
    }
}
