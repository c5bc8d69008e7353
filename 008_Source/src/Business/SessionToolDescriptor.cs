namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Macro/Script/Tool entry type.
    /// </summary>
    public class SessionToolDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.SessionTool;

        public override string Name => "Macro/Script/Tool";

        public override bool SupportCredentials => false;

        public override bool SupportOpen => false;
    }
}
