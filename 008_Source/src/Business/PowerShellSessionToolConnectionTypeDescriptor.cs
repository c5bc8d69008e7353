namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The PowerShell tool entry type.
    /// </summary>
    public class PowerShellSessionToolConnectionTypeDescriptor : SessionToolConnectionTypeDescriptor
    {
        public override SessionToolConnectionType ConnectionType => SessionToolConnectionType.PowerShell;

        public override string Name => "PowerShell";

        public override bool IsQuickScriptSupported => true;
    }
}
