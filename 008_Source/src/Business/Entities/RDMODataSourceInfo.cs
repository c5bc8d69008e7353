namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>The team server's data-source information (licence, counts).</summary>
    public class RDMODataSourceInfo : DataSourceInfoEntity
    {
    }
}
