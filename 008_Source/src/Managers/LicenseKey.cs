using System;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// What a valid serial holds: the registration, the product code it is for and its terms.
    /// </summary>
    public class LicenseKey
    {
        public DateTime? Expiration { get; set; }

        public bool IsSubscription { get; set; }

        public bool IsTrial { get; set; }

        public string Product { get; set; }

        public string RegID { get; set; }

        public bool Match(string product)
        {
            return string.Equals(Product, product, StringComparison.OrdinalIgnoreCase);
        }
    }
}
