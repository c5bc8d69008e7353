namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The TeamViewer entry type.
    /// </summary>
    public class TeamViewerConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.TeamViewer;

        public override string Name => "TeamViewer";

        public override int DefaultPort => 5938;
    }
}
