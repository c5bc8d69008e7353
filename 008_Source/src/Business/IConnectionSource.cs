namespace Daldevel.RemoteDesktopManager.Business
{
    public interface IConnectionSource
    {
        string CurrentGroup { get; }
    }
}
