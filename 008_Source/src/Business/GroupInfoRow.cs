namespace Daldevel.RemoteDesktopManager.Business
{
    public class GroupInfoRow
    {
        public System.Guid ID { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string OriginalName { get; set; }

        public System.Data.DataRow DataRow { get; set; }

        public bool HasVersion(System.Data.DataRowVersion version)
        {
            return DataRow != null && DataRow.HasVersion(version);
        }
    }
}
