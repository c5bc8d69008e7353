using System;
using System.Data;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// A user's contact details in a data source.
    /// </summary>
    public class UserProfileEntity
    {
        public Guid ID { get; set; }

        public Guid UserID { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string CompanyName { get; set; }

        public string Phone { get; set; }

        public string Fax { get; set; }

        public string State { get; set; }

        public string Address { get; set; }

        public string CountryCode { get; set; }

        public string CountryName { get; set; }

        public string GravatarEmail { get; set; }

        public string Culture { get; set; }

        public string Workphone { get; set; }

        public string CellPhone { get; set; }

        public string JobTitle { get; set; }

        public string Department { get; set; }

        public static UserProfileEntity ToEntity(DataRow row)
        {
            return new UserProfileEntity
            {
                ID = DataRowHelper.GetGuidField(row, "UserID"),
                UserID = DataRowHelper.GetGuidField(row, "UserID"),
                FirstName = DataRowHelper.GetStringField(row, "UserFirstName"),
                LastName = DataRowHelper.GetStringField(row, "UserLastName"),
                CompanyName = DataRowHelper.GetStringField(row, "UserCompanyName"),
                Phone = DataRowHelper.GetStringField(row, "UserPhone"),
                Fax = DataRowHelper.GetStringField(row, "UserFax"),
                State = DataRowHelper.GetStringField(row, "UserState"),
                Address = DataRowHelper.GetStringField(row, "UserAddress"),
                CountryCode = DataRowHelper.GetStringField(row, "UserCountryCode"),
                CountryName = DataRowHelper.GetStringField(row, "UserCountryName"),
                GravatarEmail = DataRowHelper.GetStringField(row, "GravatarEmail"),
                Culture = DataRowHelper.GetStringField(row, "Culture"),
                Workphone = DataRowHelper.GetStringField(row, "UserWorkPhone"),
                CellPhone = DataRowHelper.GetStringField(row, "UserCellPhone"),
                JobTitle = DataRowHelper.GetStringField(row, "UserJobTitle"),
                Department = DataRowHelper.GetStringField(row, "UserDepartment")
            };
        }
    }
}
