using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// A user licence held by an online account.
    /// </summary>
    public class RDMOUserLicense
    {
        public Guid ID { get; set; }

        public string LicenseName { get; set; }

        public string LicenseSerial { get; set; }

        public DateTime? LicenseExpiration { get; set; }

        public UserLicenseType LicenseType { get; set; }
    }
}
