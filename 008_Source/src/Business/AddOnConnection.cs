namespace Daldevel.RemoteDesktopManager.Business
{
    public class AddOnConnection
    {
        public string Properties { get; set; }
    }
}
