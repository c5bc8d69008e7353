namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The extensions of the application's files.
    /// </summary>
    public static class FileExtension
    {
        public const string Playlist = ".playlist";

        public const string PVM = ".pvm";

        public const string RDM = ".rdm";

        public const string XML = ".xml";

        public const string RDPConfiguration = ".rdp";

        public const string VNCConfiguration = ".vnc";
    }
}
