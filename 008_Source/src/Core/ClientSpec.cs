namespace Core
{
    /// <summary>
    /// The program a remote desktop entry opens in: the Windows client (one monitor or spanned) or the application.
    /// </summary>
    public enum ClientSpec
    {
        RDM,
        Mstsc,
        MstscSpan
    }
}
