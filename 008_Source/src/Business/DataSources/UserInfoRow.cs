using System;
using System.Data;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// A row of the database's user information, read and written by column name.
    /// </summary>
    public class UserInfoRow
    {
        public UserInfoRow(DataRow row)
        {
            Row = row;
        }

        public DataRow Row { get; }

        public Guid ID
        {
            get { return (Guid)Row["ID"]; }
            set { Row["ID"] = value; }
        }

        public string Name
        {
            get { return Row["Name"] as string; }
            set { Row["Name"] = value; }
        }

        public bool IsAdministrator
        {
            get { return Row["IsAdministrator"] is bool b && b; }
            set { Row["IsAdministrator"] = value; }
        }

        public bool CanAdd
        {
            get { return Row["CanAdd"] is bool b && b; }
            set { Row["CanAdd"] = value; }
        }

        public bool CanDelete
        {
            get { return Row["CanDelete"] is bool b && b; }
            set { Row["CanDelete"] = value; }
        }

        public bool CanEdit
        {
            get { return Row["CanEdit"] is bool b && b; }
            set { Row["CanEdit"] = value; }
        }
    }
}
