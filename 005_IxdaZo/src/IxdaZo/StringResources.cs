namespace IxdaZo
{
    /// <summary>
    /// Fixed strings of the protocol wrapper.
    /// </summary>
    internal static class StringResources
    {
        /// <summary>
        /// Format of the last-modified dates in TFTP/WebDAV list items (RFC 1123).
        /// </summary>
        public const string TftpServerDateTimeFormat = "r";
    }
}
