namespace Daldevel.RemoteDesktopManager.Business
{
    public class EmbeddedDataInfo
    {
        public byte[] Data { get; set; }

        public string Path { get; set; }

        public string SubType { get; set; }

        public EmbeddedDataInfo()
        {
        }

        public EmbeddedDataInfo(string path, string subType)
        {
            Path = path;
            SubType = subType;
        }
    }
}
