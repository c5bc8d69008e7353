using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class LogFilterEntity
    {
        public Guid? ConnectionID { get; set; }
    }
}
