namespace Daldevel.RemoteDesktopManager.Business
{
    public class ConnectionEvents
    {
        public string AfterConnectionTypingMacro { get; set; }

        public bool OpenCommentPrompt { get; set; }

        public bool WarnIfAlreadyOpened { get; set; }

        public ConnectionEventInfo BeforeConnectEvent { get; set; } = new ConnectionEventInfo();

        public ConnectionEventInfo AfterConnectEvent { get; set; } = new ConnectionEventInfo();

        public string BeforeConnectionPromptMessage { get; set; }

        public bool BeforeConnectionPromptMessageLate { get; set; }

        public BeforeConnectionPowerOnMode BeforeConnectionPowerOnMode { get; set; }

        public int BeforeConnectionWOLRetryCount { get; set; }

        public int BeforeConnectionWOLPortScanTimeout { get; set; } = 1;

        public bool AfterConnectionTypingMacroEnabled { get; set; }

        public AfterConnectionMacroMode AfterConnectionMode { get; set; }

        public string AfterConnectionTypingMacroID { get; set; }

        public int AfterConnectionTypingMacroInitialDelay { get; set; }

        public ConnectionEventInfo GetBeforeConnectEvent(bool offline)
        {
            return BeforeConnectEvent;
        }

        public ConnectionEventInfo GetAfterConnectEvent()
        {
            return AfterConnectEvent;
        }

        public bool CloseCommentPrompt { get; set; }
    }
}
