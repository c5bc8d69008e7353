namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Command Line tool entry type.
    /// </summary>
    public class CommandLineSessionToolConnectionTypeDescriptor : SessionToolConnectionTypeDescriptor
    {
        public override SessionToolConnectionType ConnectionType => SessionToolConnectionType.CommandLine;

        public override string Name => "Command Line";

        public override bool IsQuickScriptSupported => true;
    }
}
