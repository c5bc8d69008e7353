namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Folder entry type.
    /// </summary>
    public class GroupTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.Group;

        public override string Name => "Folder";

        public override bool SupportCredentials => false;

        public override bool SupportOpen => false;
    }
}
