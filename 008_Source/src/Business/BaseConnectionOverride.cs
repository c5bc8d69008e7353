namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The settings of an entry that a user or this machine overrides (none by default).
    /// </summary>
    public class BaseConnectionOverride
    {
    }
}
