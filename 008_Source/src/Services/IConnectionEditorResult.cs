namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// What the entry editor returns.
    /// </summary>
    public interface IConnectionEditorResult
    {
        bool Edited { get; set; }
    }
}
