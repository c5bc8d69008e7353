namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The AutoHotkey tool entry type.
    /// </summary>
    public class AutoHotKeySessionToolConnectionTypeDescriptor : SessionToolConnectionTypeDescriptor
    {
        public override SessionToolConnectionType ConnectionType => SessionToolConnectionType.AutoHotKey;

        public override string Name => "AutoHotkey";
    }
}
