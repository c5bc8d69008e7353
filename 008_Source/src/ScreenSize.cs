namespace Daldevel.RemoteDesktopManager
{
    public enum ScreenSize
    {
        SIZE_800_600,
        CUSTOM,
        OpenFullScreen,
        VGA,
        SVGA,
        XGA,
        XGAPlus,
        WXGA_900,
        UGA2K,
        WSXGAPlus,
        WUXGA,
        CustomSize
    }
}
