namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The result of creating an online account.
    /// </summary>
    public enum RDMOCreateAccountResult
    {
        Success,
        Error,
        AlreadyExists
    }
}
