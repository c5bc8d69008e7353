/*
 * Uses DatabaseTodoSubDataSource unchanged for MySQL data sources.
 */
namespace Daldevel.RemoteDesktopManager.Business.DataSources.MySQL
{
	public class MySQLTodoSubDataSource : DatabaseTodoSubDataSource
	{

		#region Constructors

		public MySQLTodoSubDataSource()
		{

		}

		#endregion
	}

}
