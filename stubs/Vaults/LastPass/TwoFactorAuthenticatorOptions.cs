// Stands in for the LastPass client library's second-factor answer: the code typed and whether to trust the device.
namespace LastPassManagement
{
    public class TwoFactorAuthenticatorOptions
    {
        public string Key { get; set; }

        public bool TrustThisDevice { get; set; }
    }
}
