namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Whether an entry's host answers.
    /// </summary>
    public enum ConnectionIsAvailable
    {
        Unknow,
        Available,
        Invalid,
        NotOnNetwork,
    }
}
