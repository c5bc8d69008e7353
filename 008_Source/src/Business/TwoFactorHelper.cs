using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Checks the code typed for a second factor.
    /// </summary>
    public static class TwoFactorHelper
    {
        public const int DefaultInterval = 30;

        /// <summary>
        /// True when the code is the authenticator's current one for the key (a second factor not configured needs no code).
        /// </summary>
        public static bool IsTwoFactorValid(TwoFactorInfo twoFactorInfo)
        {
            if (twoFactorInfo == null || !twoFactorInfo.IsConfigured || twoFactorInfo.AuthenticationType == TwoFactorAuthenticationType.NA)
            {
                return true;
            }

            return !string.IsNullOrEmpty(twoFactorInfo.Key) && !string.IsNullOrEmpty(twoFactorInfo.ValidationCode)
                && GoogleAuthenticatorManager.GetPassword(twoFactorInfo.Key, DefaultInterval) == twoFactorInfo.ValidationCode;
        }
    }
}
