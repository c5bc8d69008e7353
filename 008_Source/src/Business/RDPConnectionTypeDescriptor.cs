namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Microsoft Remote Desktop (RDP) entry type.
    /// </summary>
    public class RDPConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.RDPConfigured;

        public override string Name => "Microsoft Remote Desktop (RDP)";

        public override int DefaultPort => 3389;
    }
}
