namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The RD Commander entry type.
    /// </summary>
    public class RDCommanderConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.RDCommander;

        public override string Name => "RD Commander";
    }
}
