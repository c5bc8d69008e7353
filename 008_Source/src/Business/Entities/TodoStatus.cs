namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public enum TodoStatus
    {
        Open,
        InProgress,
        Completed,
        Cancelled,
        Deleted,
        NotStarted = Open
    }
}
