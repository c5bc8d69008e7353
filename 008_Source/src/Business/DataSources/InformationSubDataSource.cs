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

        protected virtual string Database => string.Empty;

        protected virtual string DatabaseLabel => string.Empty;

        protected virtual string Server => string.Empty;

        protected virtual string ServerLabel => string.Empty;
    }
}
