/*
 * Uses DatabaseTodoSubDataSource unchanged for SQLite data sources.
 */
namespace Daldevel.RemoteDesktopManager.Business.DataSources.SQLite
{
	public class SQLiteTodoSubDataSource : DatabaseTodoSubDataSource
	{
		#region Constructors

		public SQLiteTodoSubDataSource()
		{

		}

		#endregion

	}
}
