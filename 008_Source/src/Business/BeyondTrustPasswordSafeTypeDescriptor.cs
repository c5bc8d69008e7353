namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The BeyondTrust Password Safe entry type.
    /// </summary>
    public class BeyondTrustPasswordSafeTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.BeyondTrustPasswordSafe;

        public override string Name => "BeyondTrust Password Safe";

        public override bool HostIsUrl => true;
    }
}
