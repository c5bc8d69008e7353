namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// What an entry runs before or after it connects.
    /// </summary>
    public class ConnectionEventInfo
    {
        public ConnectionEventType EventType { get; set; }

        public string CommandLine { get; set; }

        public string ScriptFileName { get; set; }

        public bool UseDefaultWorkingDirectory { get; set; }

        public bool WaitForExit { get; set; }

        public int Timeout { get; set; }

        public bool Pause { get; set; }

        public string PromptMessage { get; set; }

        public string MacroScriptConnectionID { get; set; }

        public string CopyToClipboard { get; set; }
    }
}
