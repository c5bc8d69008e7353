using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Options kept beside the main options; saving of the UI states can be suspended.
    /// </summary>
    public class OptionExtension
    {
        [System.Xml.Serialization.XmlIgnore]
        public bool SaveStatesEnabled { get; private set; } = true;

        public void DisableSaveStates()
        {
            SaveStatesEnabled = false;
        }

        public void EnableSaveStates()
        {
            SaveStatesEnabled = true;
        }

        public List<IgnoredSystemMessageInfo> IgnoredSystemMessageList { get; set; } = new List<IgnoredSystemMessageInfo>();

        public List<Guid> UserFavorites { get; set; } = new List<Guid>();

        public string UUID { get; set; } = Guid.NewGuid().ToString();

        public string MobPortID { get; set; }

        public bool UUIDRegistered { get; set; }

        public List<MRUItem> MRU { get; set; } = new List<MRUItem>();

        public string ConnectionLocalOverrides { get; set; }

        public List<string> OpenedNodeListByDataSource { get; set; } = new List<string>();

        [System.Xml.Serialization.XmlIgnore]
        public HostValue SelectHostByOptionMac { get; set; }

        public string HttpBrowserLinkerApplicationKey { get; set; }

        public List<string> IgnoredNotificationList { get; set; } = new List<string>();
    }
}
