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


        protected virtual void AddDetails(System.Text.StringBuilder sb, OfflineMode offlineMode, string offlineFilePath, string department)
        {
        }
    }
}
