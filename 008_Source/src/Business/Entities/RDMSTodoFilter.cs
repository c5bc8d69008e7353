using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class RDMSTodoFilter
    {
        public Guid? ConnectionID { get; set; }

        public bool? Active { get; set; }

        public DateTime? CreationEndDateTime { get; set; }

        public DateTime? CreationStartDateTime { get; set; }

        public DateTime? DueEndDateTime { get; set; }

        public DateTime? DueStartDateTime { get; set; }

        public int[] Status { get; set; }

        public Guid? TodoID { get; set; }

        public Guid[] UserInfoIDs { get; set; }
    }
}
