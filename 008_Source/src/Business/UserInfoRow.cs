using System;
using System.Data;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A row of a data source's UserInfo table, read and written through its column names.
    /// </summary>
    public class UserInfoRow
    {
        public UserInfoRow(DataRow row)
        {
            Row = row;
        }

        public DataRow Row { get; private set; }

        public Guid ID
        {
            get { return Row.IsNull("ID") ? Guid.Empty : new Guid(Row["ID"].ToString()); }
            set { Row["ID"] = Row.Table.Columns["ID"].DataType == typeof(Guid) ? (object)value : value.ToString(); }
        }

        public string Name
        {
            get { return Row["Name"] as string; }
            set { Row["Name"] = value; }
        }

        public bool IsAdministrator
        {
            get { return Get("IsAdministrator"); }
            set { Row["IsAdministrator"] = value; }
        }

        public bool CanAdd
        {
            get { return Get("CanAdd"); }
            set { Row["CanAdd"] = value; }
        }

        public bool CanDelete
        {
            get { return Get("CanDelete"); }
            set { Row["CanDelete"] = value; }
        }

        public bool CanEdit
        {
            get { return Get("CanEdit"); }
            set { Row["CanEdit"] = value; }
        }

        private bool Get(string column)
        {
            return !Row.IsNull(column) && Convert.ToBoolean(Row[column]);
        }
    }
}
