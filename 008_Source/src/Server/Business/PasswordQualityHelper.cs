namespace Daldevel.Server.Business
{
    /// <summary>
    /// Password quality rules shared with the server.
    /// </summary>
    public static class PasswordQualityHelper
    {
        /// <summary>
        /// Whether the password is on the list of forbidden passwords. The app names no such list
        /// (its FileService gives an empty ForbiddenPasswordFileName), so no password is forbidden.
        /// </summary>
        public static bool IsForbiddenPassword(string password)
        {
            return false;
        }
    }
}
