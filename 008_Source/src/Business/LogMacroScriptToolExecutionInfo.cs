namespace Daldevel.RemoteDesktopManager.Business
{
    public class LogMacroScriptToolExecutionInfo : LogConnectionInfo
    {
        public System.DateTime StartDateTimeUtc { get; set; }

        public bool HandleException { get; set; } = true;
    }
}
