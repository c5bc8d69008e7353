namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Command Line entry type.
    /// </summary>
    public class CommandLineConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.Command;

        public override string Name => "Command Line";
    }
}
