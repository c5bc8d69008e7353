namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The application bundles of macOS: a folder named "&lt;name&gt;.app" that holds its program under Contents/MacOS.
    /// </summary>
    public static class MacPortablePlatform
    {
        public const string PlatformPortableName = "app";
    }
}
