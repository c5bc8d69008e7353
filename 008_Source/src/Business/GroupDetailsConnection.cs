namespace Daldevel.RemoteDesktopManager.Business
{
    public class GroupDetailsConnection
    {
        public GroupConnectionType GroupType { get; set; }

        public string ConnectionSubType { get; set; }

        public bool IsVirtual { get; set; }
    }
}
