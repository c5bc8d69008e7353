using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class SaveInfoItem
    {
        public Guid ID { get; set; }
        public SaveResult Result { get; set; }

        public SaveMode SaveMode { get; set; }
    }
}
