namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The colour depth of a remote desktop.
    /// </summary>
    public enum ScreenColor
    {
        C256,
        C15Bits,
        C16Bits,
        C24Bits,
        C32Bits
    }
}
