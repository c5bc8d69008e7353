namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Wayk Now entry type.
    /// </summary>
    public class WaykConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.Wayk;

        public override string Name => "Wayk Now";
    }
}
