namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// An add-on that adds an entry type, opened inside the application (embedded) or in its own program (external).
    /// </summary>
    public interface ISessionAddOn : IAddOn
    {
        bool SupportEmbedded { get; }

        bool SupportExternal { get; }
    }
}
