namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The answer to the SQL Server sign-in prompt.
    /// </summary>
    public interface ISQLServerLoginResult
    {
        bool Cancel { get; }

        string UserName { get; }

        string Password { get; }

        string Domain { get; }

        bool RememberCredentials { get; }
    }
}
