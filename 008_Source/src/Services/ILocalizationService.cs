using System.Globalization;
using Daldevel.RemoteDesktopManager.Localizations;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ILocalizationService : IService
    {
        string CreatedByUnknown { get; }

        CultureInfo InitialCultureInfo { get; }

        CultureInfo OriginalCultureInfo { get; }

        LocalizationSource Source { get; }

        string UnableToConnectSonicWallVPN { get; }

        string UnableToDisconnectSonicWallVPN { get; }

        string UnableToOpenCommunicationSessionContinue { get; }

        string UnableToOpenVPNContinue { get; }

        CultureInfo CreateCultureInfo(string language);

        string GetEnumText<T>(T enumValue);

        string GetYesNo(bool value);
    }
}
