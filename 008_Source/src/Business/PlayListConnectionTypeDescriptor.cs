namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Play List entry type.
    /// </summary>
    public class PlayListConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.PlayList;

        public override string Name => "Play List";

        public override bool SupportCredentials => false;

        public override bool SupportOpen => false;
    }
}
