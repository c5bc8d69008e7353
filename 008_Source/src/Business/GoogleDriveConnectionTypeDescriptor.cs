namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Google Drive entry type.
    /// </summary>
    public class GoogleDriveConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.GoogleDrive;

        public override string Name => "Google Drive";
    }
}
