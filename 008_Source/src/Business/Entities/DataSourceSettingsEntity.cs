namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class DataSourceSettingsEntity
    {
        public ConnectionInfoEntity[] Connections { get; set; }
    }
}
