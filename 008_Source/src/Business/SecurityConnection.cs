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

        public string PasswordComplexityId { get; set; }

        public PasswordComplexityUsage PasswordComplexityUsageOverride { get; set; }

        public int PasswordComplexityCustomMinimumLength { get; set; }

        public int PasswordComplexityCustomMinimumLowerCase { get; set; }

        public int PasswordComplexityCustomMinimumUpperCase { get; set; }

        public int PasswordComplexityCustomMinimumNumeric { get; set; }

        public int PasswordComplexityCustomMinimumSymbol { get; set; }

        public CheckOutMode CheckOutMode { get; set; }

        public TimeBasedUsageSettings TimeBasedUsage { get; set; } = new TimeBasedUsageSettings();

        public TimeBasedUsageSettings ToTimeBasedUsageSettings()
        {
            return TimeBasedUsage;
        }
    }
}
