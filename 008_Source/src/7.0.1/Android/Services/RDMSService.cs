/*
 * Sends two-factor codes by forwarding to RemoteDesktopManager.Managers.RDMSManager. It covers SMS
 * through a host and port, SMS through Twilio with account credentials, and email validation
 * codes, and each call returns the manager's result unchanged.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    public class RDMSService : IRDMSService
    {
        public string ServiceName
        {
            get
            {
                return "RDMSService";
            }
        }

        public bool SendTwoFactorSmsCode(string host, int port, string userName, string password, string twoFactorValidationCode, string specificEmail)
        {
            return RemoteDesktopManager.Managers.RDMSManager.SendTwoFactorSmsCode(host, port, userName, password, twoFactorValidationCode, specificEmail);
        }

        /// <summary>
        /// The Twilio account values and sender are passed as given, and the returned Message is
        /// handed back unchanged.
        /// </summary>
        public Business.Twilio.Model.Message SendTwoFactorSmsTwilio(string twilioAccountSid, string twilioAuthToken, string twilioFrom, Business.TwoFactorInfo twoFactorInfo)
        {
            return RemoteDesktopManager.Managers.RDMSManager.SendTwoFactorSmsTwilio(twilioAccountSid, twilioAuthToken, twilioFrom, twoFactorInfo);
        }

        /// <summary>
        /// The manager call takes emailEnableSSL after specificEmail rather than after port as in
        /// this signature, so reordering parameters on either side must keep this mapping intact.
        /// </summary>
        public bool SendTwoFactorValidationCode(string host, int port, bool emailEnableSSL, string userName, string password, string twoFactorValidationCode, string specificEmail, string fromEmail)
        {
            return RemoteDesktopManager.Managers.RDMSManager.SendTwoFactorValidationCode(host, port, userName, password, twoFactorValidationCode, specificEmail, emailEnableSSL, fromEmail);
        }
    }
}
