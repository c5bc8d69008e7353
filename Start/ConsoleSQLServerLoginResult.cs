using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager.Start
{
    /// <summary>
    /// The answers typed at the console's SQL Server sign-in.
    /// </summary>
    public sealed class ConsoleSQLServerLoginResult : ISQLServerLoginResult
    {
        public ConsoleSQLServerLoginResult(bool cancel, string userName, string password, string domain)
        {
            Cancel = cancel;
            UserName = userName;
            Password = password;
            Domain = domain;
        }

        public bool Cancel { get; }

        public string UserName { get; }

        public string Password { get; }

        public string Domain { get; }

        public bool RememberCredentials => false;
    }
}
