namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Macro tool entry type.
    /// </summary>
    public class MacroSessionToolConnectionTypeDescriptor : SessionToolConnectionTypeDescriptor
    {
        public override SessionToolConnectionType ConnectionType => SessionToolConnectionType.Macro;

        public override string Name => "Macro";
    }
}
