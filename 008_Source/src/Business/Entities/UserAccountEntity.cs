namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class UserAccountEntity
    {
        public string Password { get; set; }
        public string Email { get; set; }

        public System.Guid ID { get; set; }

        public string FullName { get; set; }

        public bool IsTemplate { get; set; }

        public bool UserMustChangePasswordAtNextLogon { get; set; }

        public string ConnectionOverrides { get; set; }

        public DataSourceUserSettings Settings { get; set; }

        public static UserAccountEntity ToEntity(System.Data.DataRow row)
        {
            return new UserAccountEntity
            {
                ID = DataSources.DataRowHelper.GetGuidField(row, "ID"),
                FullName = DataSources.DataRowHelper.GetStringField(row, "FullName"),
                Email = DataSources.DataRowHelper.GetStringField(row, "Email"),
                IsTemplate = DataSources.DataRowHelper.GetBoolField(row, "IsTemplate", false),
                UserMustChangePasswordAtNextLogon = DataSources.DataRowHelper.GetBoolField(row, "UserMustChangePasswordAtNextLogon", false)
            };
        }

        public bool IsOwner { get; set; }

        public bool IsChangePasswordAllowed { get; set; } = true;

        public UserEntityPasswordFormat PasswordFormat { get; set; }
    }
}
