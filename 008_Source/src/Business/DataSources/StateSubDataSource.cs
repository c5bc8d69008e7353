namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class StateSubDataSource : SubDataSource
    {
        public StateSubDataSource(BaseConnectionDataSource parent) : base(parent)
        {
        }

        public StateSubDataSource()
        {
        }
    }
}
