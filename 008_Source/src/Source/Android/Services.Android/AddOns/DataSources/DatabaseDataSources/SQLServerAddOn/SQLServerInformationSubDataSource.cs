/*
 * Supplies the information view with the database and server names of a
 * SQLServerConnectionDataSource parent and keeps the base labels.
 */
namespace Daldevel.RemoteDesktopManager.Business.DataSources.SQLServer
{
	public class SQLServerInformationSubDataSource : InformationSubDataSource
	{
		#region Constructors

		public SQLServerInformationSubDataSource()
		{

		}
		#endregion

		#region Properties
		protected override string Database
		{
			get
			{
				// Other parents fall back to the base values.
				if (!(this.Parent is SQLServerConnectionDataSource))
					return base.Database;

				return ((SQLServerConnectionDataSource)this.Parent).Database;
			}
		}

		protected override string Server
		{
			get
			{
				if (!(this.Parent is SQLServerConnectionDataSource))
					return base.Server;

				return ((SQLServerConnectionDataSource)this.Parent).Server;
			}
		}
		#endregion
	}
}
