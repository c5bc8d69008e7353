/*
 * Uses DatabaseTodoSubDataSource unchanged for SQL Server data sources.
 */
namespace Daldevel.RemoteDesktopManager.Business.DataSources.SQLServer
{
	public class SQLServerTodoSubDataSource : DatabaseTodoSubDataSource
	{
		#region Constructors

		public SQLServerTodoSubDataSource()
		{

		}

		#endregion

	}
}
