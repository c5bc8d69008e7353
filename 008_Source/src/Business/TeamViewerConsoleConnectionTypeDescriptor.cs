namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The TeamViewer Console entry type.
    /// </summary>
    public class TeamViewerConsoleConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.TeamViewerConsole;

        public override string Name => "TeamViewer Console";
    }
}
