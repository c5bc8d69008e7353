namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The PowerShell (Local) tool entry type.
    /// </summary>
    public class PowerShellLocalSessionToolConnectionTypeDescriptor : SessionToolConnectionTypeDescriptor
    {
        public override SessionToolConnectionType ConnectionType => SessionToolConnectionType.PowerShellLocal;

        public override string Name => "PowerShell (Local)";

        public override bool IsQuickScriptSupported => true;
    }
}
