namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The PowerShell entry type.
    /// </summary>
    public class PowerShellConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.PowerShell;

        public override string Name => "PowerShell";
    }
}
