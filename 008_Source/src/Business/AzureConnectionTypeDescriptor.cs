namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Microsoft Azure entry type.
    /// </summary>
    public class AzureConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.Azure;

        public override string Name => "Microsoft Azure";

        public override bool HostIsUrl => true;
    }
}
