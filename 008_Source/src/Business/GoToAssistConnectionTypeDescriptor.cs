namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The GoToAssist entry type.
    /// </summary>
    public class GoToAssistConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.GoToAssist;

        public override string Name => "GoToAssist";
    }
}
