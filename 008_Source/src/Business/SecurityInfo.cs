namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>What the app keeps to check a password while offline.</summary>
    public class SecurityInfo
    {
        public string OfflineHash { get; set; }

        public string OfflineUser { get; set; }

        public bool CanAdd { get; set; }

        public bool CanDelete { get; set; }

        public bool CanEdit { get; set; }

        public bool IsAdministrator { get; set; }

        public System.Guid? UserInfoID { get; set; }

        public System.Collections.Generic.List<string> GroupInfos { get; set; } = new System.Collections.Generic.List<string>();

        public System.Collections.Generic.List<string> SecurityValues { get; set; } = new System.Collections.Generic.List<string>();

        public string UserOverrideString { get; set; }

        public BaseCustomSecurity CustomSecurity { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public bool SerializeForOffline { get; set; }
    }
}
