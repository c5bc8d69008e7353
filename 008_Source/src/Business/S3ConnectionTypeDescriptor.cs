namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Amazon S3 Explorer entry type.
    /// </summary>
    public class S3ConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.AmazonS3Storage;

        public override string Name => "Amazon S3 Explorer";
    }
}
