namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The SCP entry type.
    /// </summary>
    public class ScpConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.Scp;

        public override string Name => "SCP";

        public override int DefaultPort => 22;
    }
}
