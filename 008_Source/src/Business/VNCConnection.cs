namespace Daldevel.RemoteDesktopManager.Business
{
    public class VNCConnection
    {
        public VNCEmbeddedType VNCEmbeddedType { get; set; }

        public VNCType VNCType { get; set; }

        public string ConfigFileName { get; set; }
    }
}
