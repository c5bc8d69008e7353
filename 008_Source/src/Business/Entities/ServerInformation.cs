namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class ServerInformation
    {
        public PublicKey PublicKey { get; set; }

        public string Version { get; set; }
    }
}
