namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Terminal Console entry type.
    /// </summary>
    public class TerminalConsoleConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.InternalTerminal;

        public override string Name => "Terminal Console";
    }
}
