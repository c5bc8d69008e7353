namespace Daldevel.RemoteDesktopManager.Business
{
    public class JumpConnection
    {
        public string ConnectionID { get; set; }

        public JumpType JumpType { get; set; }
    }
}
