namespace Daldevel.RemoteDesktopManager.Business
{
    public enum VPNCloseMode
    {
        Manual,
        AskConfirmation
    }
}
