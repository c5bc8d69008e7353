using System;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Reads product serials. A serial is a key signed by the maker; no key format or verification key is held
    /// here, so no serial reads as a key: every serial is invalid, of no product, edition, trial or subscription,
    /// and has no expiration.
    /// </summary>
    public static class License
    {
        private static readonly string[] BlackList = new string[0];

        public static LicenseKey ExtractKey(string serial)
        {
            return null;
        }

        public static DateTime? GetExpiration(string serial, string product, string version)
        {
            var key = ExtractKey(serial);
            return key != null && key.Match(product) ? key.Expiration : null;
        }

        public static bool IsInBlackList(string serial)
        {
            return !string.IsNullOrEmpty(serial) && Array.IndexOf(BlackList, serial.Trim().ToUpperInvariant()) >= 0;
        }

        public static bool IsInvalid(string serial)
        {
            return IsInBlackList(serial) || ExtractKey(serial) == null;
        }

        public static bool IsProduct(string serial, string product)
        {
            var key = ExtractKey(serial);
            return key != null && key.Match(product);
        }

        public static bool IsSubscription(string serial)
        {
            var key = ExtractKey(serial);
            return key != null && key.IsSubscription;
        }

        public static bool IsTrial(string serial, string product, string version)
        {
            var key = ExtractKey(serial);
            return key != null && key.Match(product) && key.IsTrial;
        }
    }
}
