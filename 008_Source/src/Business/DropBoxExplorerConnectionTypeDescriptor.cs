namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Dropbox Explorer entry type.
    /// </summary>
    public class DropBoxExplorerConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.Dropbox;

        public override string Name => "Dropbox Explorer";
    }
}
