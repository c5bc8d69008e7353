namespace Daldevel.RemoteDesktopManager
{
    public enum VNCSelectDisplayMode
    {
        CANCEL_IF_UNSUPPORTED
    }
}
