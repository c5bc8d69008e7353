namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// The signed-in user's standing in an online data source.
    /// </summary>
    public class RDMODataSourceDetailInfo
    {
        public bool IsOwner { get; set; }

        public bool IsAdministrator { get; set; }
    }
}
