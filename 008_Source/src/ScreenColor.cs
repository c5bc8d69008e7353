namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The colour depth of a remote desktop; the Bit_ names are the remote desktop client's.
    /// </summary>
    public enum ScreenColor
    {
        C256,
        C15Bits,
        C16Bits,
        C24Bits,
        C32Bits,
        Bit_8 = C256,
        Bit_15 = C15Bits,
        Bit_16 = C16Bits,
        Bit_24 = C24Bits,
        Bit_32 = C32Bits
    }
}
