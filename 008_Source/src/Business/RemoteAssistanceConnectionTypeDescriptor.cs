namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Remote Assistance entry type.
    /// </summary>
    public class RemoteAssistanceConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.RemoteAssistance;

        public override string Name => "Remote Assistance";
    }
}
