namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The team server's own messages: two-factor codes sent by e-mail or by SMS.
    /// </summary>
    public interface IRDMSService : IService
    {
        bool SendTwoFactorSmsCode(string host, int port, string userName, string password, string twoFactorValidationCode, string specificEmail);

        Business.Twilio.Model.Message SendTwoFactorSmsTwilio(string twilioAccountSid, string twilioAuthToken, string twilioFrom, Business.TwoFactorInfo twoFactorInfo);

        bool SendTwoFactorValidationCode(string host, int port, bool emailEnableSSL, string userName, string password, string twoFactorValidationCode, string specificEmail, string fromEmail);
    }
}
