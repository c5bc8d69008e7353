using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class UserSecurityEntity
    {
        public Guid ID { get; set; }
        public string Name { get; set; }
        public bool IsAdministrator { get; set; }

        public int UserType { get; set; }

        public bool IsEnabled { get; set; } = true;

        public bool CanAdd { get; set; }

        public bool CanDelete { get; set; }

        public bool CanEdit { get; set; }

        public bool HasAccessRDM { get; set; } = true;

        public bool HasAccessPVM { get; set; }

        public bool HasAccessWeb { get; set; }

        public bool HasAccessWebLogin { get; set; }

        public ServerUserType ServerUserType { get; set; }

        public string UPN { get; set; }

        public string LoginEmail { get; set; }

        public string Repositories { get; set; }

        public int UserLicenceType { get; set; }

        public string CustomSecurity { get; set; }

        public string GetProtectCustomSecurity()
        {
            return ProtectCustomSecurity(ID.ToString(), CustomSecurity);
        }

        /// <summary>
        /// The user's custom-security XML as stored: encrypted with the user's id.
        /// </summary>
        public static string ProtectCustomSecurity(string userID, string customSecurityXml)
        {
            return string.IsNullOrEmpty(customSecurityXml) ? customSecurityXml : Daldevel.Utils.EncryptionUtils.Encrypt(customSecurityXml, userID);
        }

        public static UserSecurityEntity ToEntity(System.Data.DataRow row)
        {
            var entity = new UserSecurityEntity
            {
                ID = DataSources.DataRowHelper.GetGuidField(row, "ID"),
                Name = DataSources.DataRowHelper.GetStringField(row, "Name"),
                UserType = DataSources.DataRowHelper.GetIntField(row, "UserType"),
                IsAdministrator = DataSources.DataRowHelper.GetBoolField(row, "IsAdministrator", false),
                IsEnabled = DataSources.DataRowHelper.GetBoolField(row, "IsEnabled", true),
                CanAdd = DataSources.DataRowHelper.GetBoolField(row, "CanAdd", false),
                CanDelete = DataSources.DataRowHelper.GetBoolField(row, "CanDelete", false),
                CanEdit = DataSources.DataRowHelper.GetBoolField(row, "CanEdit", false),
                HasAccessRDM = DataSources.DataRowHelper.GetBoolField(row, "HasAccessRDM", true),
                HasAccessPVM = DataSources.DataRowHelper.GetBoolField(row, "HasAccessPVM", false),
                HasAccessWeb = DataSources.DataRowHelper.GetBoolField(row, "HasAccessWeb", false),
                HasAccessWebLogin = DataSources.DataRowHelper.GetBoolField(row, "HasAccessWebLogin", false),
                ServerUserType = (ServerUserType)DataSources.DataRowHelper.GetIntField(row, "ServerUserType"),
                UPN = DataSources.DataRowHelper.GetStringField(row, "UserPrincipalName"),
                LoginEmail = DataSources.DataRowHelper.GetStringField(row, "UserLoginEmail"),
                Repositories = DataSources.DataRowHelper.GetStringField(row, "Repositories"),
                UserLicenceType = DataSources.DataRowHelper.GetIntField(row, "UserLicenceType")
            };
            var protectedXml = DataSources.DataRowHelper.GetStringField(row, "ProtectedCustomSecurityXml");
            entity.CustomSecurity = string.IsNullOrEmpty(protectedXml) ? protectedXml : Daldevel.Utils.EncryptionUtils.Decrypt(protectedXml, entity.ID.ToString());
            return entity;
        }

        public bool IsServerUserTypeAssumed { get; set; }

        public DefaultBoolean DeleteSQLLogin { get; set; }

        public UserCustomSecurity GetCustomSecurityObject()
        {
            return Managers.SerializationManager.LoadObjectFromString<UserCustomSecurity>(CustomSecurity, true);
        }
    }
}
