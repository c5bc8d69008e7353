namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Citrix Web entry type.
    /// </summary>
    public class CitrixWebConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.CitrixWeb;

        public override string Name => "Citrix Web";

        public override bool HostIsUrl => true;
    }
}
