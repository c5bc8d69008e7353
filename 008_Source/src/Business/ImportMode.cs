namespace Daldevel.RemoteDesktopManager.Business
{
    public enum ImportMode
    {
        Import,
        Paste
    }
}
