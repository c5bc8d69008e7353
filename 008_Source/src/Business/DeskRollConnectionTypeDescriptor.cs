namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The DeskRoll entry type.
    /// </summary>
    public class DeskRollConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.DeskRoll;

        public override string Name => "DeskRoll";
    }
}
