namespace Daldevel.RemoteDesktopManager.Business
{
    public class EventsConnection
    {
        public string AfterConnectionTypingMacro { get; set; }

        public bool OpenCommentPrompt { get; set; }

        public bool WarnIfAlreadyOpened { get; set; }
    }
}
