using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class RDMOLoginParameters : ICloneable
    {
        public string Password { get; set; }
        public string SafePassword { get; set; }
        public string SafeSessionKey { get; set; }
        public string RepositoryID { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
