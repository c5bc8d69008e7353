using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The credentials kept in entries.
    /// </summary>
    public static class CredentialsManager
    {
        /// <summary>
        /// Stores a clear-text password as the entry's password, the way its type keeps it.
        /// </summary>
        public static void ApplyPassword(Connection connection, string password)
        {
            ConnectionTypeManager.SetHostPassword(connection, password.ToSecureString());
        }
    }
}
