using System;
using System.Collections.Specialized;
using System.Net;
using System.Text;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Twilio.Model;
using Daldevel.RemoteDesktopManager.Properties;
using Newtonsoft.Json.Linq;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Sends two-factor codes as text messages through the Twilio messaging API (the account's Messages
    /// resource). The API's address is https://api.twilio.com unless the environment variable RDM_TWILIO_URL
    /// names another.
    /// </summary>
    public static class SmsManager
    {
        public static string ApiUrl
        {
            get { return Environment.GetEnvironmentVariable("RDM_TWILIO_URL") ?? "https://api.twilio.com"; }
        }

        /// <summary>
        /// Sends the info's validation code to the phone number kept as its account name.
        /// </summary>
        public static Message SendSms(string accountSid, string authToken, string from, TwoFactorInfo twoFactorInfo)
        {
            if (twoFactorInfo == null || string.IsNullOrEmpty(twoFactorInfo.AccountName))
            {
                return new Message { ErrorMessage = "No phone number to send the code to" };
            }

            var form = new NameValueCollection
            {
                { "To", twoFactorInfo.AccountName },
                { "From", from },
                { "Body", string.Format(MsgResources.SmsTwoFactorCodeBody, twoFactorInfo.ValidationCode) }
            };

            try
            {
                using (var client = new WebClient())
                {
                    ProxyManager.ApplyProxy(client);
                    client.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(accountSid + ":" + authToken));
                    var answer = JObject.Parse(Encoding.UTF8.GetString(client.UploadValues(ApiUrl.TrimEnd('/') + "/2010-04-01/Accounts/" + Uri.EscapeDataString(accountSid) + "/Messages.json", form)));
                    return new Message { Sid = (string)answer["sid"], ErrorMessage = (string)answer["error_message"] };
                }
            }
            catch (WebException e)
            {
                LogManager.LogSilentError(e);
                return new Message { ErrorMessage = e.Message };
            }
        }
    }
}
