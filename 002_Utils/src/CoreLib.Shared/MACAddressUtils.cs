/*
 * Converts MAC addresses between text of six two-digit hex groups and six-byte arrays, in both
 * directions.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Daldevel.Utils
{
    public static class MACAddressUtils
    {
        public static bool TryConvertToByteArray(string macAddress, out byte[] macAddressAsByteArray)
        {
            // Stays null on every false return.
            macAddressAsByteArray = null;

            if (String.IsNullOrEmpty(macAddress))
            {
                return false;
            }

            // Every hyphen becomes a colon, so "00-1a-2B-3c-4D-5e" passes the pattern, and so do
            // mixed separators. Letters match in either case.
            macAddress = macAddress.Trim().Replace('-', ':');

            const string regPattern = "^[0-9a-f]{2}:[0-9a-f]{2}:[0-9a-f]{2}:[0-9a-f]{2}:[0-9a-f]{2}:[0-9a-f]{2}$";

            var reg = new Regex(regPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.CultureInvariant);

            if (!reg.IsMatch(macAddress))
            {
                return false;
            }

            var macAddressAsStringArray = macAddress.Split(':');

            macAddressAsByteArray = new byte[6];

            for (var i = 0; i < 6; i++)
            {
                // Each group is parsed as hex; for example, "1a" gives 26.
                macAddressAsByteArray[i] = byte.Parse(macAddressAsStringArray[i], NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture);
            }

            return true;
        }

        public static bool TryConvertToString(byte[] macAddress, out string macAddressAsString)
        {
            if (macAddress == null || macAddress.Length != 6)
            {
                macAddressAsString = null;
                return false;
            }

            // BitConverter writes uppercase pairs joined by hyphens, and the hyphens are swapped
            // for colons. For example, { 0, 26, ... } becomes "00:1A:...".
            macAddressAsString = BitConverter.ToString(macAddress).Replace('-', ':');
            return true;
        }
    }
}
