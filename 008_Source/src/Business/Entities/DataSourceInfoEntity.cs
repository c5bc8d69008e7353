using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class DataSourceInfoEntity
    {

        public Guid ID { get; set; }

        public DateTime? LicenseExpiration { get; set; }
    }
}
