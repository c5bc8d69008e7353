namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The ScreenConnect entry type.
    /// </summary>
    public class ScreenConnectConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.ScreenConnect;

        public override string Name => "ScreenConnect";

        public override bool HostIsUrl => true;
    }
}
