/*
 * Makes the country list and the name and code conversions reachable through ICountryService.
 * Every call goes straight to CountryManager, and no state is kept here.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class CountryService : ICountryService
    {
        public SortableBindingList<CountryInfo> Countries { get { return CountryManager.Countries; } }
        public string ServiceName { get { return "Country Service"; } }

        public string GetCountryCode(string countryName)
        {
            return CountryManager.GetCountryCode(countryName);
        }

        public string GetCountryName(string countryCode)
        {
            return CountryManager.GetCountryName(countryCode);
        }
    }
}
