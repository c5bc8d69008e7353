namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>The team server's data-source information (licence, counts).</summary>
    public class RDMODataSourceInfo : DataSourceInfoEntity
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public SubscriptionProductType SubscriptionType { get; set; }

        public bool IsEnabled { get; set; }

        public bool IsTrial { get; set; }

        public string License { get; set; }

        public bool AllowAttachments { get; set; }

        public bool AllowConnectionLogs { get; set; }

        public bool AllowSharing { get; set; }

        public int ConnectionCount { get; set; }

        public int MaxConnectionCount { get; set; }

        public int UserCount { get; set; }

        public int MaxUserCount { get; set; }

        public int AttachmentSize { get; set; }

        public int MaxAttachmentSize { get; set; }
    }
}
