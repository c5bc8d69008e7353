namespace Daldevel.RemoteDesktopManager.Business.Twilio.Model
{
    public class Message
    {
    }
}
