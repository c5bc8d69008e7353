namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// An action that an entry type offers on an opened entry.
    /// </summary>
    public interface IOpenedProcessAction
    {
    }
}
