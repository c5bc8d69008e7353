namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The OneDrive Explorer entry type.
    /// </summary>
    public class OneDriveExplorerConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.OneDriveExplorer;

        public override string Name => "OneDrive Explorer";
    }
}
