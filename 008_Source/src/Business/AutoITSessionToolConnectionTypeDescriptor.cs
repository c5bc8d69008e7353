namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The AutoIt tool entry type.
    /// </summary>
    public class AutoITSessionToolConnectionTypeDescriptor : SessionToolConnectionTypeDescriptor
    {
        public override SessionToolConnectionType ConnectionType => SessionToolConnectionType.AutoIT;

        public override string Name => "AutoIt";
    }
}
