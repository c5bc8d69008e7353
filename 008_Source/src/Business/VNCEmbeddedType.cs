namespace Daldevel.RemoteDesktopManager.Business
{
    public enum VNCEmbeddedType
    {
        PlugIn
    }
}
