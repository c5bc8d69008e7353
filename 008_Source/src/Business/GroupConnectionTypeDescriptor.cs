namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A folder entry type. Folders hold credentials that their entries can inherit; the folders that stand for a
    /// machine (server, domain, database) also hold a host.
    /// </summary>
    public class GroupConnectionTypeDescriptor : BaseConnectionTypeDescriptor
    {
        public GroupConnectionTypeDescriptor(GroupConnectionType groupType, string name, bool supportHost)
        {
            ConnectionType = groupType;
            Name = name;
            SupportHost = supportHost;
        }

        public GroupConnectionType ConnectionType { get; }

        public override string Name { get; }

        public bool SupportHost { get; }

        public override object TypeValue => ConnectionType;
    }
}
