namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class LogSubDataSource : SubDataSource
    {
        public LogSubDataSource(BaseConnectionDataSource parent) : base(parent)
        {
        }
    }
}
