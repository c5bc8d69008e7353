namespace Daldevel.RemoteDesktopManager
{
    public enum SessionToolConnectionType
    {
        CommandLine,
        Template,
        PSExec,
        PowerShell,
        PowerShellLocal,
        VBScript,
        Macro,
        JitbitMarcoRecorder,
        AutoIT,
        AutoHotKey,
        Wasp,
        WMI,
        DatabaseQuery
    }
}
