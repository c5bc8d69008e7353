namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The colours the icon sets come in.
    /// </summary>
    public static class IconsColors
    {
        public const string Blue = "Blue";
    }
}
