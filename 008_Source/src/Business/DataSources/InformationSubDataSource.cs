namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class InformationSubDataSource : SubDataSource
    {
        public InformationSubDataSource()
        {
        }

        public InformationSubDataSource(BaseConnectionDataSource parent) : base(parent)
        {
        }
    }
}
