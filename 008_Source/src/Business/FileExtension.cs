namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The extensions of the application's files.
    /// </summary>
    public static class FileExtension
    {
        public const string Playlist = ".playlist";
    }
}
