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

        protected virtual bool ShowGeneral => true;

        protected virtual bool ShowSessions => true;

        protected string Version => Parent == null ? string.Empty : Parent.DatabaseVersion.ToString();

        /// <summary>
        /// The page (HTML) that describes the data source: its name and type, its entry count, then its own details.
        /// </summary>
        public string GetInformation(string offlineFilePath = null, string department = null)
        {
            var sb = new System.Text.StringBuilder();
            if (ShowGeneral && Parent != null)
            {
                Managers.DataSourceInformationManager.AddHeader(sb, Parent.Name, Parent.TypeName);
                Managers.DataSourceInformationManager.BeginTable(sb, null, "General", "GeneralTable", null);
                Managers.DataSourceInformationManager.AddRow(sb, ServerLabel, Server);
                Managers.DataSourceInformationManager.AddRow(sb, DatabaseLabel, Database);
                Managers.DataSourceInformationManager.EndTable(sb);
            }

            if (ShowSessions && Parent != null)
            {
                Managers.DataSourceInformationManager.BeginTable(sb, null, "Sessions", "SessionsTable", null);
                Managers.DataSourceInformationManager.AddRow(sb, Properties.UIResources.lblEntriesCountLabel, Parent.GetConnections().Length);
                Managers.DataSourceInformationManager.EndTable(sb);
            }

            AddDetails(sb, Parent == null ? default(OfflineMode) : Parent.OfflineMode, offlineFilePath, department);
            return sb.ToString();
        }
    }
}
