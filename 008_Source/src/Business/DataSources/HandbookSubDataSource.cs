namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class HandbookSubDataSource : SubDataSource
    {
        public HandbookSubDataSource(BaseConnectionDataSource parent) : base(parent)
        {
        }

        public HandbookSubDataSource()
        {
        }
    }
}
