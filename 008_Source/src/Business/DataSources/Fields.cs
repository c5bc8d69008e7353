namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Column and parameter names of the MySQL security tables.
    /// </summary>
    public static class Fields
    {
        /// <summary>
        /// The UserInfo table.
        /// </summary>
        public static class UserInfo
        {
            public const string ID = "ID";

            public const string Name = "Name";

            public const string Type = "Type";

            public const string FullName = "FullName";

            public const string IsAdministrator = "IsAdministrator";

            public const string CanAdd = "CanAdd";

            public const string CanDelete = "CanDelete";

            public const string CanEdit = "CanEdit";

            public const string CustomSecurity = "CustomSecurity";

            public const string IsEnabled = "IsEnabled";

            public const string IntegratedAuthentication = "IntegratedAuthentication";

            public const string Email = "Email";

            public const string UpdatedDateTime = "UpdatedDateTime";

            public const string WindowsUserName = "WindowsUserName";

            public const string LoggedUserName = "LoggedUserName";

            public const string CreatedDateTime = "CreatedDateTime";

            public const string CreatedByWindowsUserName = "CreatedByWindowsUserName";

            public const string CreatedByLoggedUserName = "CreatedByLoggedUserName";
        }

        /// <summary>
        /// The UserProfile table.
        /// </summary>
        public static class UserProfile
        {
            public const string ID = "ID";

            public const string UserID = "UserID";

            public const string FirstName = "FirstName";

            public const string LastName = "LastName";

            public const string CompanyName = "CompanyName";

            public const string Telephone = "Telephone";

            public const string Fax = "Fax";

            public const string RegionOrState = "RegionOrState";

            public const string Address = "Address";

            public const string Country = "Country";

            public const string GravatarEmail = "GravatarEmail";

            public const string UpdatedDateTime = "UpdatedDateTime";
        }

        /// <summary>
        /// The user account parameters.
        /// </summary>
        public static class UserAccount
        {
            public const string Username = "Username";

            public const string Email = "Email";
        }
    }
}
