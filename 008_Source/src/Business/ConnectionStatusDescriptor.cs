namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A status an entry can be given.
    /// </summary>
    public class ConnectionStatusDescriptor
    {
        public ConnectionStatusBehavior Behavior { get; set; }

        public string ID { get; set; }
    }
}
