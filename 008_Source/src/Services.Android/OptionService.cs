/*
 * Presents application options through IOptionService. Most members are thin get or get/set
 * properties over the shared OptionManager.Options object, and a few go over
 * OptionManager.OptionExtension instead. A handful of members return fixed values rather than
 * reading any option, so changing the stored options has no effect on them. Loading and saving are
 * separate calls, LoadOptions and SaveOptions, both handed to OptionManager.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using System.Runtime.CompilerServices;
using System.Security;

namespace Daldevel.RemoteDesktopManager.Services
{
	public class OptionService : IOptionService
	{
		public OptionService()
		{
		}

		/// <summary>
		/// Each expression-bodied getter re-reads OptionManager.Options, so it always reports the
		/// current options object, including after LoadOptions.
		/// </summary>
		public bool AllowTabArrangement => OptionManager.Options.AllowTabArrangement;

		public bool AllowTabUndocking => OptionManager.Options.AllowTabUndocking;

		/// <summary>
		/// Fixed to true regardless of stored options, as are DisableAppleScript, VNCUseOpenGL and
		/// WaykUseOpenGL; DisableFooterMac and DisableRibbonMac are fixed to false.
		/// </summary>
		public bool ARDUseOpenGL => true;

		public bool CheckForUpdateIncludeBeta => OptionManager.Options.CheckForUpdateIncludeBeta;

		public AutoUpdateType CheckForUpdateType => OptionManager.Options.CheckForUpdateType;

		public int CommandLineCodePage => OptionManager.Options.CommandLineCodePage;

        /// <summary>
        /// Read-write options such as this one assign directly into OptionManager.Options, with no
        /// validation or change notification in this class.
        /// </summary>
        public string[] ConnectionStatusReportSelectedStatusIDs
        {
            get => OptionManager.Options.ConnectionStatusReportSelectedStatusIDs;
			set => OptionManager.Options.ConnectionStatusReportSelectedStatusIDs = value;
        }

        public ConnectionCopyParameters CopyOptionParameters
        {
            get =>  OptionManager.Options.CopyOptionParameters;
			set => OptionManager.Options.CopyOptionParameters = value;
        }

        public bool CopyOptionResolveVariables
        {
            get => OptionManager.Options.CopyOptionResolveVariables;
			set => OptionManager.Options.CopyOptionResolveVariables = value;
        }

        public FtpApplication DefaultFtpApplication => OptionManager.Options.DefaultFtpApplication;

        public WebBrowserApplication DefaultLogMeInApplication => OptionManager.Options.DefaultLogMeInApplication;

        public bool DefaultOpenEmbedded => OptionManager.Options.DefaultOpenEmbedded;

        public VNCType DefaultVNCApplication => OptionManager.Options.DefaultVNCApplication;

        public VNCSelectDisplayMode DefaultVNCSelectDisplayMode => OptionManager.Options.DefaultVNCSelectDisplayMode;

        public WebBrowserApplication DefaultWebBrowserApplication => OptionManager.Options.DefaultWebBrowserApplication;

        public bool DisableAppleScript => true;

		public bool DisableExecuteTypingMacroBalloon => OptionManager.Options.DisableExecuteTypingMacroBalloon;

		public bool DisableFooterMac => false;

        public bool DisableMultiThreadLoading 
        { 
			get => OptionManager.Options.DisableMultiThreadLoading; 
			set => OptionManager.Options.DisableMultiThreadLoading = value; 
		}

		public bool DisableRibbonMac => false;

        public RDPEngineMac EngineMac => OptionManager.Options.EngineMac;

        public bool EnsurePasswordVaultManagerPresent => OptionManager.Options.EnsurePasswordVaultManagerPresent;

        public ValsaLinCodecLevel ValsaLinCodecLevel => OptionManager.Options.ValsaLinCodecLevel;

        public ValsaLinGatewayTransport ValsaLinGatewayTransport => OptionManager.Options.ValsaLinGatewayTransport;

		public string GoogleAuthenticatorAccountNameOverride => OptionManager.Options.GoogleAuthenticatorAccountNameOverride;

		/// <summary>
		/// Comes from OptionManager.OptionExtension rather than Options. SelectHostByOption below
		/// also reads and writes the extension, under its SelectHostByOptionMac name.
		/// </summary>
		public string HttpBrowserLinkerApplicationKey => OptionManager.OptionExtension.HttpBrowserLinkerApplicationKey;

		public int KeePassDelay => OptionManager.Options.KeePassDelay;

		public int LogMeInProcessTime => OptionManager.Options.LogMeInProcessTime;

		public int MRUPasswordPatternMaxItem => OptionManager.Options.MRUPasswordPatternMaxItem;

		/// <summary>
		/// The four expiry-notification day counts are plain ints passed through as given. No range
		/// is enforced here, so zero or negative values reach the options unchanged.
		/// </summary>
		public int NotificationExpiringDays
		{
			get => OptionManager.Options.NotificationExpiringDays;
			set => OptionManager.Options.NotificationExpiringDays = value;
		}

		public int NotificationExpiringPassportDays
		{
			get => OptionManager.Options.NotificationExpiringPassportDays;
			set => OptionManager.Options.NotificationExpiringPassportDays = value;
		}

		public int NotificationExpiringSoftwareRenewalDays
		{
			get => OptionManager.Options.NotificationExpiringSoftwareRenewalDays;
			set => OptionManager.Options.NotificationExpiringSoftwareRenewalDays = value;
		}

		public int NotificationExpiringWarrantyDays
		{
			get => OptionManager.Options.NotificationExpiringWarrantyDays;
			set => OptionManager.Options.NotificationExpiringWarrantyDays = value;
		}

		public OfflineSecurity OfflineSecurity => OptionManager.Options.OfflineSecurity;

		/// <summary>
		/// Exposes the whole shared IOption object, so callers can read or change options that have
		/// no wrapper property here.
		/// </summary>
		public IOption Options => OptionManager.Options;

		public PingConnectionMethod PingConnectionMethod
		{
			get => OptionManager.Options.PingConnectionMethod;
			set => OptionManager.Options.PingConnectionMethod = value;
		}

		public int PingTimeout
		{
			get => OptionManager.Options.PingTimeout;
			set => OptionManager.Options.PingTimeout = value;
		}

		public string RDPApplicationPathOverride => OptionManager.Options.RDPApplicationPathOverride;

		/// <summary>
		/// The remote-tools proxy is reported as absent: host null, port -1 and RemoteToolsMode
		/// None, independent of any stored option.
		/// </summary>
		public string RemoteToolsCustomProxyServerHost => null;

		public int RemoteToolsCustomProxyServerPort => -1;

		public bool RDPSmartSizingStreched => OptionManager.Options.RDPSmartSizingStreched;

		public RemoteCommandMode RemoteToolsMode => RemoteCommandMode.None;

		public ScreenConnectVersion ScreenConnectVersion => OptionManager.Options.ScreenConnectVersion;

		public HostValue SelectHostByOption
		{
			get => OptionManager.OptionExtension.SelectHostByOptionMac;
			set => OptionManager.OptionExtension.SelectHostByOptionMac = value;
		}

		public string ServiceName => nameof(OptionService);

		public int ServicesSearchTimeout => OptionManager.Options.ServicesSearchTimeout;

		public bool ShowTabsOnUndockedWindows => OptionManager.Options.ShowTabsOnUndockedWindows;

		public bool UseOpenGL => OptionManager.Options.UseOpenGL;

		public bool UseSecretServerLegacyInterface => OptionManager.Options.UseSecretServerLegacyInterface;

		public bool VNCUseOpenGL => true;

        public bool WaykUseOpenGL => true;

        /// <summary>
        /// Unlike every other setting here, ApplicationPassword is an auto-property kept only on
        /// this service instance and never written to OptionManager. A new OptionService instance
        /// therefore starts with null.
        /// </summary>
        public SecureString ApplicationPassword { get; set; }

        public string EncryptionInfo
        {
            get => OptionManager.Options.EncryptionInfo;
            set => OptionManager.Options.EncryptionInfo = value;
        }

        /// <summary>
        /// Delegates the level test to the options object, so the answer follows its current debug
        /// setting.
        /// </summary>
        public bool IsDebugLevel(DebugLevel level)
		{
			return OptionManager.Options.IsDebugLevel(level);
		}

		public void LoadOptions()
		{
			OptionManager.LoadOptions();
		}

		/// <summary>
		/// Always passes false to OptionManager.SaveOptions, and this interface offers no way to
		/// pass true.
		/// </summary>
		public void SaveOptions()
		{
			OptionManager.SaveOptions(false);
		}
	}
}
