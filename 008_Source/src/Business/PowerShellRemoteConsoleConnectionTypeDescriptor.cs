namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The PowerShell Remote Console entry type.
    /// </summary>
    public class PowerShellRemoteConsoleConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.PowerShellRemoteConsole;

        public override string Name => "PowerShell Remote Console";

        public override int DefaultPort => 5985;
    }
}
