namespace OnePasswordManagement
{
    /// <summary>
    /// One entry of the keychain's header list (default/1password.keychain/automatic.json).
    /// </summary>
    public class StoredItemHeader
    {
        public string Id { get; set; }

        public string Type { get; set; }

        public string Name { get; set; }

        public string Location { get; set; }

        public int UpdatedAt { get; set; }

        public string FolderId { get; set; }

        public bool IsDeleted { get; set; }
    }
}
