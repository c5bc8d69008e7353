namespace Daldevel.RemoteDesktopManager.Business
{
    public class CountryInfo
    {
        public CountryInfo(string countryCode, string countryName)
        {
            CountryCode = countryCode;
            CountryName = countryName;
        }

        public string CountryCode { get; set; }

        public string CountryName { get; set; }
    }
}
