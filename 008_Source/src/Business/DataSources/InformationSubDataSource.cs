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

        protected virtual string Database => string.Empty;

        protected virtual string DatabaseLabel => string.Empty;

        protected virtual string Server => string.Empty;

        protected virtual string ServerLabel => string.Empty;
    }
}
