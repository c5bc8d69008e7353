namespace Core
{
    /// <summary>
    /// The words the remote desktop client's settings are written with.
    /// </summary>
    public static class ClientStringConst
    {
        public const string STRTRUE = "1";

        public const string STRFALSE = "0";

        /// <summary>
        /// The prefix of the credential target the Windows remote desktop client reads a host's saved credentials under.
        /// </summary>
        public const string MstscSoftLabel = "TERMSRV/";
    }
}
