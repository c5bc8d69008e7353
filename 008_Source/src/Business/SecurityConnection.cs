namespace Daldevel.RemoteDesktopManager.Business
{
    public class SecurityConnection
    {
        public AllowOffline AllowOffline { get; set; }

        public CheckOutCommentMode CheckOutCommentMode { get; set; }

        public string GetPermissionStamp()
        {
            return AllowOffline + "|" + CheckOutCommentMode;
        }

        public SecurityRoleOverride RoleOverride { get; set; }

        public CheckOutMode CheckOutMode { get; set; }

        public TimeBasedUsageSettings TimeBasedUsage { get; set; } = new TimeBasedUsageSettings();

        public TimeBasedUsageSettings ToTimeBasedUsageSettings()
        {
            return TimeBasedUsage;
        }
    }
}
