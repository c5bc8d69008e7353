namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The application's settings object.
    /// </summary>
    public interface IOption
    {
    }
}
