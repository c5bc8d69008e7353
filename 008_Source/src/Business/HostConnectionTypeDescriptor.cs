namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Host entry type.
    /// </summary>
    public class HostConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.Host;

        public override string Name => "Host";
    }
}
