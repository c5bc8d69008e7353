namespace Daldevel.RemoteDesktopManager.Business
{
    public class DomainConnection
    {
        public string[] DomainShare { get; set; }

        public string DomainShareName { get; set; }
    }
}
