namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Active Directory Console entry type.
    /// </summary>
    public class ActiveDirectoryConsoleConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.ActiveDirectoryConsole;

        public override string Name => "Active Directory Console";

        public override int DefaultPort => 389;
    }
}
