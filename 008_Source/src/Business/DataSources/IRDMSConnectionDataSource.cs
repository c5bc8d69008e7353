namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>A data source kept on a team server.</summary>
    public interface IRDMSConnectionDataSource
    {
    }
}
