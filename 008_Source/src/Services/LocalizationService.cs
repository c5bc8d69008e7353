/*
 * Exposes culture information, localized messages and enum text through ILocalizationService. Each
 * getter reads LocalizationManager on every access, so nothing is cached here. CreatedByUnknown
 * comes from Properties.UIResources instead of LocalizationManager.Resources.
 */
using System.Globalization;
using Daldevel.RemoteDesktopManager.Localizations;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class LocalizationService : ILocalizationService
    {
        public LocalizationService()
        {
        }

        public string CreatedByUnknown { get { return Properties.UIResources.lblUnknown; } }

        /// <summary>
        /// InitialCultureInfo and OriginalCultureInfo are separate manager values, and each is read
        /// anew on every get.
        /// </summary>
        public CultureInfo InitialCultureInfo { get { return LocalizationManager.InitialCultureInfo; } }

        public CultureInfo OriginalCultureInfo { get { return LocalizationManager.OriginalCultureInfo; } }

        public string ServiceName { get { return TR.LocalizationService; } }

        public LocalizationSource Source { get { return LocalizationManager.Source; } }

        public string UnableToConnectSonicWallVPN { get { return LocalizationManager.Resources.UnableToConnectSonicWallVPN; } }

        public string UnableToDisconnectSonicWallVPN { get { return LocalizationManager.Resources.UnableToDisconnectSonicWallVPN; } }

        public string UnableToOpenCommunicationSessionContinue { get { return LocalizationManager.Resources.UnableToOpenCommunicationSessionContinue; } }

        public string UnableToOpenVPNContinue { get { return LocalizationManager.Resources.UnableToOpenVPNContinue; } }

        public CultureInfo CreateCultureInfo(string language)
        {
            return LocalizationManager.CreateCultureInfo(language);
        }

        /// <summary>
        /// T is unconstrained here and is given explicitly to the manager's generic method. Any
        /// check that enumValue really is an enum has to happen there.
        /// </summary>
        public string GetEnumText<T>(T enumValue)
        {
            return LocalizationManager.GetEnumText<T>(enumValue);
        }

        /// <summary>
        /// Turns a bool into the manager's yes or no text.
        /// </summary>
        public string GetYesNo(bool value)
        {
            return LocalizationManager.GetYesNo(value);
        }
    }
}
