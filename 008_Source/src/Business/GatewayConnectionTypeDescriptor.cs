namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Gateway entry type.
    /// </summary>
    public class GatewayConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.Gateway;

        public override string Name => "Gateway";
    }
}
