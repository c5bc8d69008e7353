namespace Daldevel.RemoteDesktopManager.Business
{
    public class LogMacroScriptToolExecutionInfo : LogConnectionInfo
    {
        public LogMacroScriptToolExecutionInfo()
        {
        }

        public LogMacroScriptToolExecutionInfo(Connection connection, string dataSourceID, string repositoryID, string message, string comment)
            : base(connection, dataSourceID, message)
        {
            RepositoryID = repositoryID;
            Comment = comment;
        }

    }
}
