namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class HttpBrowserLinkerResponseEntry
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Url { get; set; }
    }
}
