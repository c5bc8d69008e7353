namespace TeamPassManagement
{
    /// <summary>
    /// A folder of a TeamPass server.
    /// </summary>
    public class TeamPassFolder
    {
        public string ID { get; set; }

        public string Title { get; set; }

        public string Level { get; set; }

        public string AccessType { get; set; }

        public string PersonalFolder { get; set; }

        public string RenewalPeriod { get; set; }

        public string ParentID { get; set; }

        public string Path { get; set; }
    }
}
