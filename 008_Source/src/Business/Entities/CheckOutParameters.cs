using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class CheckOutParameters
    {
        public Guid ConnectionID { get; set; }
        public string Comment { get; set; }
        public DateTime? ExpirationDate { get; set; }
    }
}
