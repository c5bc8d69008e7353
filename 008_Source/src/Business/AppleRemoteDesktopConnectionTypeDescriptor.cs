namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Apple Remote Desktop entry type.
    /// </summary>
    public class AppleRemoteDesktopConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.Ard;

        public override string Name => "Apple Remote Desktop";

        public override int DefaultPort => 5900;
    }
}
