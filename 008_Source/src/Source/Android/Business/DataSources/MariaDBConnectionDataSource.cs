/*
 * Gives a MySQL-based data source its MariaDB identity: it reports the MariaDB data source type,
 * MariaDB dashboard and data source images, and a combined "MariaDB - MySQL" type name, while
 * inheriting all connection behaviour from the MySQL class.
 */
using System;
using System.Data.Common;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    [Serializable]
    public class MariaDBConnectionDataSource : MySQLConnectionDataSource
    {
        #region Properties

        public override IImage DashboardImageLarge
        {
            get { return Image.ImageNamed(Properties.Resources.DashboardMariaDBLarge); }
        }

        public override DataSourceType DataSourceType { get { return DataSourceType.MariaDB; } }

        public override IImage ImageLarge
        {
            get { return Image.ImageNamed(Properties.Resources.DataSourceMariaDBLarge); }
        }

        public override IImage ImageSmall
        {
            get { return Image.ImageNamed(Properties.Resources.DataSourceMariaDBSmall); }
        }

        public override string TypeName
        {
            get { return "MariaDB - MySQL"; }
        }
        #endregion

		#region public Functions

		public MariaDBConnectionDataSource()
		{
			
		}
		#endregion

		#region Internal methods

		/// <summary>
		/// Clearing runs the base class's clearing first, then blanks User and Password, so both
		/// end as empty strings rather than keeping their earlier values.
		/// </summary>
		public override void ClearCredentials()
		{
			base.ClearCredentials();
			User = string.Empty;
			Password = string.Empty;
		}
		#endregion
    }
}
