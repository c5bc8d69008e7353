namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The ControlUp entry type.
    /// </summary>
    public class ControlUpConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.ControlUp;

        public override string Name => "ControlUp";
    }
}
