namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Wasp tool entry type.
    /// </summary>
    public class WaspSessionToolConnectionTypeDescriptor : SessionToolConnectionTypeDescriptor
    {
        public override SessionToolConnectionType ConnectionType => SessionToolConnectionType.Wasp;

        public override string Name => "Wasp";
    }
}
