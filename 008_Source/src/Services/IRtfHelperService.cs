namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IRtfHelperService : IService
    {
        string ToText(string rtf);

        string ToHtml(string rtf);
    }
}
