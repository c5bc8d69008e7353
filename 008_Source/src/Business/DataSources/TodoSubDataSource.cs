namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class TodoSubDataSource : SubDataSource
    {
        public TodoSubDataSource(BaseConnectionDataSource parent) : base(parent)
        {
        }
    }
}
