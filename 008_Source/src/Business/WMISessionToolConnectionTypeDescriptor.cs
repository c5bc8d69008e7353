namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The WMI tool entry type.
    /// </summary>
    public class WMISessionToolConnectionTypeDescriptor : SessionToolConnectionTypeDescriptor
    {
        public override SessionToolConnectionType ConnectionType => SessionToolConnectionType.WMI;

        public override string Name => "WMI";
    }
}
