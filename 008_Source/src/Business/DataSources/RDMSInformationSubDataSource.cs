namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>The information part of a team-server data source (the server reports it; nothing is added here).</summary>
    public class RDMSInformationSubDataSource : InformationSubDataSource
    {
        public RDMSInformationSubDataSource()
            : base(null)
        {
        }
    }
}
