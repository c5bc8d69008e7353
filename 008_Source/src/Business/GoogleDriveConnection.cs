namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The settings of a Google Drive account: the refresh token of its authorization and the folder that holds the file.
    /// </summary>
    public class GoogleDriveConnection
    {
        public string RefreshToken { get; set; }

        public string FolderId { get; set; } = "root";

        public GoogleDriveConnection Clone()
        {
            return (GoogleDriveConnection)MemberwiseClone();
        }
    }
}
