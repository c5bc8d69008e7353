namespace Daldevel.RemoteDesktopManager.Business
{
    public enum ConnectionEventType
    {
        None,
        CommandLine,
        Script,
        Prompt,
        MacroFile,
        CopyToClipboard
    }
}
