namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class TodoSubDataSource : SubDataSource
    {
        public TodoSubDataSource(BaseConnectionDataSource parent) : base(parent)
        {
        }

        public TodoSubDataSource()
        {
        }

        public virtual void DeleteTodos(Connection connection, System.Data.IDbTransaction transaction)
        {
        }
    }
}
