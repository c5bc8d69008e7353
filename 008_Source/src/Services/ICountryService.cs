using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ICountryService : IService
    {
        SortableBindingList<CountryInfo> Countries { get; }
        string GetCountryCode(string countryName);
        string GetCountryName(string countryCode);
    }
}
