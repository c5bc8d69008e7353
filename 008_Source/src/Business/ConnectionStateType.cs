namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The state an entry is held in by a user: checked out, locked for editing, or released.
    /// </summary>
    public enum ConnectionStateType
    {
        CheckOut = 0,
        Checkout = CheckOut,
        CheckedOut = CheckOut,
        LockEdit = 1,
        LockWrite = LockEdit,
        Closed = 2,
        None = 3
    }
}
