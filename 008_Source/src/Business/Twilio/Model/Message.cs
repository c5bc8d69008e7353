namespace Daldevel.RemoteDesktopManager.Business.Twilio.Model
{
    public class Message
    {
        public string ErrorMessage { get; set; }

        public string Sid { get; set; }
    }
}
