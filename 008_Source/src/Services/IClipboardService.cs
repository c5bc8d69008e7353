namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IClipboardService : IService
    {
        bool CanPaste { get; }

        bool Copy(string value);

        bool CopySecure(string value);

        string GetText();

        bool SetText(string text);
    }
}
