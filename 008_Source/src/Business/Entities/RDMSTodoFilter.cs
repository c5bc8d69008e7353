using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class RDMSTodoFilter
    {
        public Guid? ConnectionID { get; set; }
    }
}
