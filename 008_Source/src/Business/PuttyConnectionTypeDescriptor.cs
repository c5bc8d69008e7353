namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Putty entry type.
    /// </summary>
    public class PuttyConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.Putty;

        public override string Name => "Putty";

        public override int DefaultPort => 22;
    }
}
