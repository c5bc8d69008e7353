namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The names of the icons that the information pages show beside their headers.
    /// </summary>
    public static class WebSVG
    {
        public const string DataSource = "data-source";
    }
}
