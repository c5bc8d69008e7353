namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Chrome Remote Desktop entry type.
    /// </summary>
    public class ChromeRemoteDesktopConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.ChromeRemoteDesktop;

        public override string Name => "Chrome Remote Desktop";
    }
}
