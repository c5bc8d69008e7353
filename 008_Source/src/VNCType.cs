namespace Daldevel.RemoteDesktopManager
{
    public enum VNCType
    {
        REALVNC_NG
    }
}
