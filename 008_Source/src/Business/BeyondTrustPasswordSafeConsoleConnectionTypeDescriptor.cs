namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The BeyondTrust Password Safe Console entry type.
    /// </summary>
    public class BeyondTrustPasswordSafeConsoleConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.BeyondTrustPasswordSafeConsole;

        public override string Name => "BeyondTrust Password Safe Console";

        public override bool HostIsUrl => true;
    }
}
