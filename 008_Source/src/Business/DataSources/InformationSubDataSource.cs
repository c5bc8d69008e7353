namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class InformationSubDataSource : SubDataSource
    {
        public InformationSubDataSource(BaseConnectionDataSource parent) : base(parent)
        {
        }

        public InformationSubDataSource()
        {
        }
    }
}
