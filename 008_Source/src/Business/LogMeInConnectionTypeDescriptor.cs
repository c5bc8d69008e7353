namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The LogMeIn entry type.
    /// </summary>
    public class LogMeInConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.LogMeIn;

        public override string Name => "LogMeIn";
    }
}
