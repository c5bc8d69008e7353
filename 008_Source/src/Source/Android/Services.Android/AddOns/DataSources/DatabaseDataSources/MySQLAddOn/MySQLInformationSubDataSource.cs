/*
 * Supplies the information view with the database and host of a MySQLConnectionDataSource parent,
 * labelled as schema and host.
 */
namespace Daldevel.RemoteDesktopManager.Business.DataSources.MySQL
{
	public class MySQLInformationSubDataSource : InformationSubDataSource
    {
		#region Constructors

		public MySQLInformationSubDataSource()
		{

		}

		#endregion

		#region Properties

		protected override string Database
		{
			get
			{
				// Any other parent falls back to the base class values, and the same holds for
				// Server below.
				if (!(this.Parent is MySQLConnectionDataSource))
					return base.Database;

				return ((MySQLConnectionDataSource)this.Parent).Database;
			}
		}

		protected override string DatabaseLabel
		{
			get
			{
				return Properties.UIResources.lblSchema;
			}
		}

		protected override string Server
		{
			get
			{
				if (!(this.Parent is MySQLConnectionDataSource))
					return base.Server;

				return ((MySQLConnectionDataSource)this.Parent).Host;
			}
		}

		protected override string ServerLabel
		{
			get
			{
				return Properties.UIResources.lblHost;
			}
		}
		#endregion
	}
}
