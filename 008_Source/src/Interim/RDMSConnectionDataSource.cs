namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// The team-server data source (Source/Services.Android/DataSources/RDMSConnectionDataSource*.cs); here, the members the data-source manager reads.
    /// </summary>
    public abstract class RDMSConnectionDataSource : BaseConnectionDataSource
    {
        public bool PromptForPassword { get; set; }

        public bool PromptForUserName { get; set; }

        public string Password { get; set; }

        public string UserName { get; set; }
    }
}
