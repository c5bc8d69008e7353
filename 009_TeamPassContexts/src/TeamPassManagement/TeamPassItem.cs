namespace TeamPassManagement
{
    /// <summary>
    /// An item (a stored credential) of a TeamPass server.
    /// </summary>
    public class TeamPassItem
    {
        public string ID { get; set; }

        public string Label { get; set; }

        public string Description { get; set; }

        public string Login { get; set; }

        public string Email { get; set; }

        public string Url { get; set; }

        public string Password { get; set; }

        public string FolderID { get; set; }

        public string Path { get; set; }
    }
}
