namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// An add-on that adds a tool to the application.
    /// </summary>
    public interface IApplicationToolAddOn : IAddOn
    {
    }
}
