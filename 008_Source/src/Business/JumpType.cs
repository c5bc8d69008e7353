namespace Daldevel.RemoteDesktopManager.Business
{
    public enum JumpType
    {
        Disable,
        UseGateway,
        UseHost
    }
}
