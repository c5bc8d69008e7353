/*
 * Holds the application's settings as one XML-serializable object. The constructor and
 * OnConstructor assign the defaults first. XmlSerializer then replaces whatever a saved file
 * contains, and uses DefaultValue attributes and ShouldSerialize methods to leave unchanged or
 * empty values out of the output. Each collection lives in a private list that is exposed twice:
 * as an XmlIgnore list property for code, and as an array property whose setter clears and refills
 * that same list. Secrets are kept only in encrypted "Safe" companion properties, keyed by
 * GetInternalPassword. Data sources reach XML only through EncryptedDataSources, one encrypted
 * typed string per source, because the plain DataSources array is never serialized.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Xml;
using System.Xml.Serialization;
using Daldevel;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.Options
{
	/// <summary>
	/// Implements IOption as a flat bag of settings. Each collection appears once in XML, through
	/// its read/write array twin; the matching get-only list property carries XmlIgnore.
	/// </summary>
	[Serializable]
	public class Option : IOption
	{

		/// <summary>
		/// Backing stores for the collection settings, each created once here. The array setters
		/// clear and refill these lists instead of replacing them, so a list reference obtained
		/// earlier from an XmlIgnore property stays current after a load.
		/// passwordConfigurationTemplates and passwordGenerator differ: their setters replace the
		/// reference.
		/// </summary>
		private List<OptionGlobalAddOnSettings> addOnGlobalSettings = new List<OptionGlobalAddOnSettings>();
		/// <summary>
		/// Raw stored value. AutoLockTimeOut returns 5 for anything below 1, so this field can hold
		/// 0 or a negative number that readers of the property never see.
		/// </summary>
		private int autoLockTimeOut;
		private List<string> connectionColumns = new List<string>();
		private List<string> connectionStatusReportSelectedStatusIDs = new List<string>();
		/// <summary>
		/// Copied into the static Connection.ConnectionConstructorType only by the property setter.
		/// The constructor never assigns it, so creating an Option leaves that static untouched
		/// until the property is set.
		/// </summary>
		private ConnectionConstructorType connectionConstructorType;
		private List<CustomInstallationPath> customInstallationPathList = new List<CustomInstallationPath>();
		/// <summary>
		/// Shared by DataSources, DataSourceList and EncryptedDataSources. Both array setters
		/// rebuild it and then sort it by Name with an ordinal comparison.
		/// </summary>
		private SortableBindingList<DataSources.BaseConnectionDataSource> dataSourceList = new SortableBindingList<DataSources.BaseConnectionDataSource>();
		private List<string> deleteOnStartUp = new List<string>();
		private List<string> excludedTypes = new List<string>();
		private List<CustomInstallationPath> executableOverrideList = new List<CustomInstallationPath>();
		/// <summary>
		/// May hold blank or null entries. FilterArray drops them only when it is read, so they
		/// never reach the saved file.
		/// </summary>
		private SortableBindingList<string> filters = new SortableBindingList<string>();
		private SortableBindingList<string> logMessageFilters = new SortableBindingList<string>();
		private List<PasswordConfiguration> passwordConfigurationTemplates = new List<PasswordConfiguration>();
		/// <summary>
		/// Replaced wholesale by the PasswordGenerator setter rather than refilled. Code holding
		/// the old instance keeps editing an object that is no longer stored here.
		/// </summary>
		private PasswordConfiguration passwordGenerator = new PasswordConfiguration();
		private SortableBindingList<string> quickConnect = new SortableBindingList<string>();
		/// <summary>
		/// Null or empty here makes RDMOUrl return its built-in fallback, so readers never see an
		/// empty URL.
		/// </summary>
		private string rdmoUrl;
		private List<DataSources.LogFilter> savedLogFilterList = new List<DataSources.LogFilter>();
		private List<OptionSessionTool> sessionTools = new List<OptionSessionTool>();
		private SortableBindingList<Connection> templates = new SortableBindingList<Connection>();
		private List<TreeListColumnInfo> treeColumns = new List<TreeListColumnInfo>();
		private List<OptionVariable> variables = new List<OptionVariable>();

		/// <summary>
		/// Assigns every default before anything else. XmlSerializer runs this same constructor
		/// when loading, so any element missing from a saved file keeps the value set here. It
		/// reads ApplicationManager.IsVault and, through OnConstructor, Kernel.SystemService, so
		/// both must be usable before any Option is created, including during deserialization.
		/// </summary>
		public Option()
		{
			// Runs first. None of the properties it assigns are assigned again below, so the order
			// of the two blocks doesn't change the result.
			OnConstructor();
			IncludeDocumentsInFilter = true;
			IncludeContactsInFilter = true;
			IncludeCredentialsInFilter = true;
			IncludeSessionToolsInFilter = true;
			IncludeSessionsInFilter = true;
			IncludeVPNInFilter = true;
			IncludeDataEntryInFilter = true;
			IncludeExpiredEntryInReport = true;
			IncludeExpiredWarrantyInReport = true;
			IncludeExpiredSoftwareRenewalInReport = true;
			IncludeStatusMessageInReport = true;
			IncludeExpiredPassportInReport = true;
			IncludeExpiringEntryInReport = true;
			IncludeExpiringWarrantyInReport = true;
			IncludeExpiringSoftwareRenewalInReport = true;
			IncludeExpiringPassportInReport = true;
			IsOnlineVPNPacketCount = 3;
			AppActivateAutoFocus = true;
			AutoFocusDashboard = true;
			AutoFocusTabOnItemSelect = true;
			AutoFocusItemOnTabSelect = true;
			ForceFullReconnectWithRDPGateway = true;
			ConnectionView = AllConnectionView.Detail;
			MRUConnectionView = AllConnectionView.Detail;
			FavoriteConnectionView = AllConnectionView.Detail;
			GroupConnectionView = AllConnectionView.List;
			ApplicationToolConnectionView = AllConnectionView.Detail;
			OpenedConnectionView = AllConnectionView.Detail;
			LocalLogDateFilter = DateFilter.ALL;
			LocalLogDateUsed = true;
			LocalLogVersion = string.Empty;
			LocalLogMessage = string.Empty;
			LocalLogRecord = LocalLogRecordType.ERROR_AND_FATAL;
			LogGlobalDateFilter = DateFilter.ALL;
			ReOpenLastDatasource = true;
			UseDefaultRegistration = true;
			FindRDPGatewayInWindowsVault = true;
			CurrentLanguage = "en-US";
			ApplicationPasswordEncrypt = false;
			EncryptionInfo = string.Empty;
			ApplicationLogPath = string.Empty;
			AutoUpdateSuffix = string.Empty;
			CustomSettings = string.Empty;
			DefaultScreenShotFolder = string.Empty;
			DefaultSaveAsDocumentPath = string.Empty;
			LastOpenedPlayList = string.Empty;
			RDMOUserName = string.Empty;
			SelectedNewEntryItem = string.Empty;
			CheckForUpdateVersionToSkip = string.Empty;
			AutoRefreshStateInterval = 60;
			ProfilerLevel = 1;
			UseConnectionLoaderManager = true;
			CheckForUpdateAtStartup = true;
			PingConnectionMode = PingConnectionMode.ONLY_SELECTED_CONNECTION;
			RDClientAdditionalParameters = string.Empty;
			RDClientInstallationPath = string.Empty;
			RemoteEventLog = RemoteEventLog.SYSTEM;
			RemoteEventType = RemoteEventType.NONE;
			RemoteEventDateFilter = DateFilter.TODAY;
			RemoteToolsCustomProxyServerHost = string.Empty;
			RemoteToolsCustomProxyServerPort = 8999;
			RemoteToolsMode = RemoteCommandMode.JUST_MY_COMMAND;
			ForceLocalhostWithDynamicPort = DefaultBoolean.DEFAULT;
			ErrorName = string.Empty;
			ErrorCompany = string.Empty;
			ErrorEmail = string.Empty;
			UseTempFolder = true;
			ConfirmExit = true;
			ShowSplashscreen = true;
			ShowFavoriteInConnectionList = true;
			LogConnection = LogConnectionType.ON_EXIT;
			PingTimeout = 100;
			PingContinuousWaitTime = 500;
			PingConnectionMethod = PingConnectionMethod.ARP;
			CheckForServerAvailability = true;
			BatchOpenWaitInterval = 1;
			FilterMaxItem = 10;
			MRUMaxItem = 10;
			MRUPasswordPatternMaxItem = 10;
			QuickConnectMaxItem = 10;
			LogMessageFilterMaxItem = 10;
			QuickConnectPrefix = "Quick connect - ";
			ScreenshotJpegQuality = 94;
			OpenedConnectionAutoRefreshInterval = 10000;
			RefreshBeforeEdit = true;
			DefaultMD5Hash = string.Empty;
			EnsureKeePassPresent = true;
			EnsurePasswordVaultManagerPresent = true;
			// Same literal as the RDMOUrl getter's fallback and its DefaultValue attribute, so a
			// fresh instance and an emptied one read the same and neither is written out.
			RDMOUrl = "https://cloud.vendor.example";
			KeePassDelay = 60;
			TreeViewFullRowSelect = true;
			CommandLineCodePage = 850;
			MissingAddOnDirective = MissingAddOnDirective.DONT_SAVE;
			RDMOSafePassword = string.Empty;
			RDMOSyncDataSources = true;
			OfflineSafePassword = string.Empty;
			OfflineSecurity = OfflineSecurity.NO_ENCRYPTION;
			PlayListConfirmationAtStartup = true;
			EmbeddedSplitterDistance = 310;
			TrayiconIncludeDataSources = true;
			TrayiconIncludeFilter = true;
			TrayiconIncludeMaximize = true;
			TrayiconIncludeMRU = true;
			TrayiconIncludeOpenedSessions = true;
			TrayiconIncludeRestore = true;
			TrayiconIncludeSessions = true;
			TrayiconIncludeQuickConnect = true;
			TrayiconIncludeExternalTools = true;
			GrabInput = true;
			QuickConnectSorted = true;
			QuickConnectType = "RDP";
			AutoCloseTabOnDisconnect = true;
			UseRDPGenericCredential = true;
			UseRDPGatewayGenericCredential = true;
			ResetNavigationPaneLayout = true;
			ResetFilterSettings = true;
			ResetQuickAccessToolBarLayout = true;
			ResetWindowsLayout = true;
			ResetTreeColumns = true;
			ShowGroupSubConnections = true;
			ShowHeaderSectionPane = true;
			ShowFooterSectionPane = true;
			ShowSessionSectionPane = true;
			ShowTabbedSectionPane = true;
			ShowTabbedGroupSectionPane = true;
			ShowTabbedGroupSectionBar = true;
			ShowTabsOnUndockedWindows = true;
			ShowImageInTabPage = true;
			ShowDashboardSectionPane = true;
			ShowTopSectionPane = true;
			FavoriteShowSubConnections = true;
			BroadcastCopyMessage = true;
			// Goes through the property setter into autoLockTimeOut. The value equals the getter's
			// fallback, so 5 is what is read whether or not this line runs.
			AutoLockTimeOut = 5;
			UseSQLConnection = true;
			ShowTabTitleInApplicationBar = true;
			ApplicationNameOverride = string.Empty;
			EmbeddedDelay = 1200;
			UseBoldFontInTreeView = true;
			FreDashBoardHorizontalSplitterCollapsed = true;
			CheckOpenedConnectionOnClose = true;
			RDPSmartSizingStreched = true;
			RDPVersion = RDPVersion.RDC_91;
			RDPLogOffMethod = RDPLogOffMethod.RDM;
			VPNExistingSessionWaitTime = 5;
			DetailsRefreshDelay = 300;
			// Starts with ProxySettings' own constructor defaults: IE_PROXY type, port 0, bypass
			// on local, and empty strings including SafePassword.
			DefaultProxy = new ProxySettings();
			VirtualMachineThumbnailHeight = 240;
			VirtualMachineThumbnailWidth = 320;
			DefaultMailToSubject = string.Empty;
			DefaultMailToBody = string.Empty;
			DefaultPlayList = string.Empty;
			TaskbarVisibility = UIElementVisibility.VISIBLE;
			TrayiconVisibility = UIElementVisibility.VISIBLE;
			// Set to today's date at construction. DateTime has no DefaultValue here, so the date
			// is always written, and on load the stored date replaces this one.
			CreationDate = DateTime.Today;
			MultiOpenConnectionWarning = true;
			MultiOpenConnectionWarningCount = 1;
			// Passes through the encrypting setter. An empty value takes the empty branch, so the
			// Safe companion property is set to an empty string and nothing is encrypted.
			TeamViewerManagerDatabaseInfo = string.Empty;
			TeamViewerIsIDAutoFormated = true;
			LoadSubConnectionInTreeView = true;
			WakeOnLanPort = 7;
			WakeOnLanAutoCloseMessageSeconds = 10;
			WakeOnLanAutoCloseMessage = true;
			PortScanTimeout = 5;
			// Assigns FavoriteConnectionView a second time. This later List value is what a new
			// instance ends up with, and it matches the property's DefaultValue attribute.
			FavoriteConnectionView = AllConnectionView.List;
			PersonalConnectionView = AllConnectionView.Detail;
			OpenSessionShortcutSilent = true;
			AttachmentListView = AllConnectionView.Icon;
			StandardRegistrationEmail = string.Empty;
			StandardRegistrationTag = string.Empty;
			StandardRegistrationDate = string.Empty;
			FilterInterval = 300;
			ClearClipboardDelay = 10;
			RibbonExpanded = true;
			DefaultOpenEmbedded = true;
			ShowCredentialInTrayIcon = true;
			// The default entry type depends on the run mode. ShouldSerializeSelectedNewEntryNode
			// repeats this same branch to decide what counts as a default, so the two must change
			// together.
			if (ApplicationManager.IsVault)
			{
				SelectedNewEntryNode = ItemTypeEnum.PASSWORD;
			}
			else
			{
				SelectedNewEntryNode = ItemTypeEnum.RDP;
			}
			DataSourceLocation = DataSourceLocation.APPLICATION_DIRECTORY;
			AllowTabArrangement = true;
			AllowTabUndocking = true;
			TreeViewItemHeight = 20;
			DefaultOpenEmbedded = true;
			LogGlobalDateUsed = true;
			LogGlobalGroupName = string.Empty;
			LogGlobalMachineName = string.Empty;
			LogGlobalMessage = string.Empty;
			LogGlobalUserName = string.Empty;
			LogGlobalOnOpenComments = string.Empty;
			LogGlobalOnCloseComments = string.Empty;
			ShowFilterDialogOnDoubleClick = true;
			LogMeInProcessTime = 400;
			DefaultCertificateCommonName = "localhost";
			DefaultCertificateKeySize = CertificateKeySize.KEY2048;
			TodoRefreshDelay = 2;
			AllowEmptyRDPPassword = true;
			DefaultRDPClientSpec = RDPClientSpec.IE11;
			RDPDisplayMode = ConnectionDisplayMode.EMBEDDED;
			RDPDisplayMonitor = DisplayMonitor.LOCKED;
			InternalRDPCertificateVerification = false;
			EngineMac = RDPEngineMac.RDP;
			ValsaLinGatewayTransport = ValsaLinGatewayTransport.SMART;
			UseOpenGL = false;
			RDPScreenSizeOverrideEnabled = false;
			RDPScreenSizeOverride = ScreenSize.SIZE_800_600;
			// Custom dimensions start at 0. The RDPScreenSizeOverrideRdpScreen* getters return
			// them only when RDPScreenSizeOverride is CUSTOM; other sizes come from Consts tables.
			RDPScreenSizeOverrideCustomWidth = 0;
			RDPScreenSizeOverrideCustomHeight = 0;
			ValsaLinCodecLevel = ValsaLinCodecLevel.HIGH;
			RDPOpenPromptCredentialHandleByHost = false;
			NotificationExpiringDays = 30;
			NotificationExpiringPassportDays = 30;
			NotificationExpiringWarrantyDays = 30;
			NotificationExpiringSoftwareRenewalDays = 30;
			DefaultFirefoxEngine = WebBrowserSubApplication.FIREFOX;
			GroupDashboardDisplayMode = GroupDashboardDisplayMode.NORMAL;
			GroupDashboardDisplayMax = 250;
			NetworkScanResolveIP = true;
			ServicesSearchTimeout = 1000;
			TerminalFontSize = 12;
			DuplicateEntrySuffix = " - Copy";
			WakeOnLANBroadcastIPAddress = string.Empty;
			RemoveCarriageReturnsInDescriptionColumns = true;
			ScreenConnectVersion = ScreenConnectVersion.V6_WINDOWS_1;
			CheckForUpdateType = AutoUpdateType.STABLE;
			// Terminal and Inventory must stay non-null, because ShouldSerializeTerminal and
			// ShouldSerializeInventory call methods on them during every save.
			Terminal = new TerminalOption();
			DefaultVNCSelectDisplayMode = VNCSelectDisplayMode.CANCEL_IF_UNSUPPORTED;
			Inventory = new InventoryOption();
			CopyOptionParameters = new ConnectionCopyParameters();
			PrivateVaultGlobalAvailability = PrivateVaultGlobalAvailability.ALLOW_ALL;
			PromptForCredentialsOnEmptyPrivateVaultSearchResult = true;

			// Marks a new Option as protected with the internal key: a marker text is encrypted
			// into SafeApplicationPasswordInfo. IsSecureWithEncryption later tests the same key
			// against it, and loading a file that carries SafeApplicationPasswordInfo replaces
			// this value.
			SetApplicationPasswordInfo(GetInternalPassword());

			RoboFormDevideId = string.Empty;
			SynchronizerAutomaticRefreshTimer = 10;
			SynchronizerEnableExecution = true;
			DefaultAWSConsoleRegion = AmazonRegionEndpoint.NORTHAMERICA_CAL;

			TrueKeyDeviceToken = string.Empty;
			TrueKeyDeviceID = string.Empty;
		}

		/// <summary>
		/// Assigns the mobile-side defaults. HelpMessageTagsSeen and InstalledCertificates start as
		/// empty lists, so callers can add to them without null checks until a load or a setter
		/// replaces them.
		/// </summary>
		private void OnConstructor()
		{
			ConfirmBeforeCancellingChanges = true;
			HelpMessageTagsSeen = new List<string>();
			InstalledCertificates = new List<global::Services.Android.CertificateItem>();
			// Captured once, at construction, from the platform service. It only changes
			// afterwards if the property is set or a saved value overrides it.
			SessionEnableFullScreenGesture = Kernel.SystemService.IsThreeFingerTouchSupported;
			SessionShowAndroidStatusBar = false;
			SessionTabBarDisplayMode = SessionTabBarDisplayMode.ShowAll;
			ApplicationLockTimerMs = 60000;
			ProtectDataFromScreenCapture = true;
			SessionInvertBluetoothMouseButtons = false;
			// LastDataSourceGuid has no DefaultValue attribute, so even Guid.Empty is written on
			// every save.
			LastDataSourceGuid = Guid.Empty;
			OverrideLanguage = false;
			SessionPointerSizeMode = SessionPointerSizeMode.Small;
			EntryTouchAction = EntryTouchAction.DoubleClick;
			OpenWebSessionsInExternalBrowserWhenDisplayModeIsExternal = false;
			HideRepositorySelector = false;
		}


		/// <summary>
		/// The getter returns a new array on each read. The array itself is a copy, but its
		/// elements are the stored objects, so changing an element's Data changes the settings
		/// while adding to the array does not. The setter empties the list first, so assigning null
		/// or an empty array removes every add-on setting.
		/// </summary>
		public OptionGlobalAddOnSettings[] AddOnGlobalSettings
		{
			get
			{
				return addOnGlobalSettings.ToArray();
			}

			set
			{
				addOnGlobalSettings.Clear();

				if (! ArrayUtils.IsNullOrEmpty(value))
				{
					addOnGlobalSettings.AddRange(value);
				}
			}
		}

		/// <summary>
		/// DefaultValue never assigns anything; only the constructor does. XmlSerializer compares
		/// the current value with the attribute and omits the element when they are equal. A saved
		/// file therefore carries only values that differ from the attribute, and any omitted one
		/// falls back to what the constructor set.
		/// </summary>
		[DefaultValue(true)]
		public bool AllowEmptyRDPPassword
		{ get; set; }

		/// <summary>
		/// XmlAttribute makes XmlSerializer write this as an attribute on the Option element
		/// instead of a child element. It is the only member of the class serialized that way.
		/// </summary>
		[XmlAttribute]
		[DefaultValue(false)]
		public bool AllowMultiInstance
		{ get; set; }

		[DefaultValue(false)]
		public bool AllowMultipleConnectionPerSession
		{ get; set; }

		[DefaultValue(false)]
		public bool AllowNonUpgradedDataSource
		{ get; set; }

		/// <summary>
		/// This property and AllowTabUndocking have no DefaultValue attribute, so they are written
		/// on every save even when they hold the constructor's true.
		/// </summary>
		public bool AllowTabArrangement
		{ get; set; }

		public bool AllowTabUndocking
		{ get; set; }

		/// <summary>
		/// Sort column in tree view when column header is clicked
		/// </summary>
		[DefaultValue(false)]
		public bool AllowTreeViewcolumnSorting
		{ get; set; }

		[DefaultValue(false)]
		public bool AlwaysOnTop
		{ get; set; }

		[DefaultValue(false)]
		public bool AlwaysRestoreWhenOpeningExternal
		{ get; set; }

		[DefaultValue(false)]
		public bool AlwaysShowGoOfflineButton
		{ get; set; }

		[DefaultValue(true)]
		public bool AppActivateAutoFocus
		{ get; set; }

		[DefaultValue("")]
		public string ApplicationLogPath
		{ get; set; }

		[DefaultValue("")]
		public string ApplicationNameOverride
		{ get; set; }

		[DefaultValue(false)]
		public bool ApplicationPasswordEncrypt
		{ get; set; }

		[DefaultValue(AllConnectionView.Detail)]
		public AllConnectionView ApplicationToolConnectionView
		{ get; set; }

		[DefaultValue(AllConnectionView.Icon)]
		public AllConnectionView AttachmentListView
		{ get; set; }

		[DefaultValue(true)]
		public bool AutoCloseTabOnDisconnect
		{ get; set; }

		[DefaultValue(true)]
		public bool AutoFocusDashboard
		{ get; set; }

		[DefaultValue(true)]
		public bool AutoFocusItemOnTabSelect
		{ get; set; }

		[DefaultValue(true)]
		public bool AutoFocusTabOnItemSelect
		{ get; set; }

		[DefaultValue("")]
		public string AutoHotKeyInstallationPath
		{ get; set; }

		[DefaultValue("")]
		public string AutoIt3InstallationPath
		{ get; set; }

		[DefaultValue(false)]
		public bool AutoLockOnIdle
		{ get; set; }

		[DefaultValue(false)]
		public bool AutoLockOnMinimize
		{ get; set; }

		[DefaultValue(false)]
		public bool AutoLockOnStandby
		{ get; set; }

		[DefaultValue(false)]
		public bool AutoLockOnWindowsLock
		{ get; set; }

		/// <summary>
		/// Readers never see a value below 1. For example, setting 0 or -2 reads back as 5, while
		/// setting 15 reads back as 15. The raw value is kept in autoLockTimeOut.
		/// </summary>
		[DefaultValue(5)]
		public int AutoLockTimeOut
		{
			get
			{
				// The raw value is not written back here, so a later save of this property emits
				// the fallback 5, which XmlSerializer then omits because it equals the
				// DefaultValue.
				if (autoLockTimeOut < 1)
				{
					return 5;
				}
				else
				{
					return autoLockTimeOut;
				}
			}

			set
			{
				autoLockTimeOut = value;
			}
		}

		[DefaultValue(false)]
		public bool AutoRefreshHyperVVirtualMachines
		{ get; set; }

		[DefaultValue(60)]
		public int AutoRefreshStateInterval
		{ get; set; }

		[DefaultValue(false)]
		public bool AutoRefreshTerminalSessions
		{ get; set; }

		[DefaultValue(false)]
		public bool AutoRefreshTodo
		{ get; set; }

		[DefaultValue(false)]
		public bool AutoRefreshVMwareHostSystem
		{ get; set; }

		[DefaultValue(false)]
		public bool AutoRefreshXenServerVirtualMachines
		{ get; set; }

		[DefaultValue("")]
		public string AutoUpdateSuffix
		{ get; set; }

		[DefaultValue(1)]
		public int BatchOpenWaitInterval
		{ get; set; }

		[DefaultValue(true)]
		public bool BroadcastCopyMessage
		{ get; set; }

		[DefaultValue(false)]
		public bool CaseSensitiveFilter
		{ get; set; }

		[DefaultValue(true)]
		public bool CheckForServerAvailability
		{ get; set; }

		[DefaultValue(true)]
		public bool CheckForUpdateAtStartup
		{ get; set; }

		[DefaultValue(false)]
		public bool CheckForUpdateIncludeBeta
		{ get; set; }

		[DefaultValue(AutoUpdateType.STABLE)]
		public AutoUpdateType CheckForUpdateType
		{ get; set; }

		[DefaultValue("")]
		public string CheckForUpdateVersionToSkip
		{ get; set; }

		[DefaultValue(true)]
		public bool CheckOpenedConnectionOnClose
		{ get; set; }

		[DefaultValue("")]
		public string CiscoVPNClientInstallationPath
		{ get; set; }

		[DefaultValue("")]
		public string CitrixInstallationPath
		{ get; set; }

		[DefaultValue(10)]
		public int ClearClipboardDelay
		{ get; set; }

		[DefaultValue(false)]
		public bool ClearFilterOnOpenConnection
		{ get; set; }

		[DefaultValue(false)]
		public bool ClearQuickConnectOnExit
		{ get; set; }

		[DefaultValue(false)]
		public bool CollapseOnClearFilter
		{ get; set; }

		[DefaultValue(false)]
		public bool CollapseOnClose
		{ get; set; }

		[DefaultValue(false)]
		public bool CollapseOnOpenEmbedded
		{ get; set; }

		[DefaultValue(false)]
		public bool CollapseRoot
		{ get; set; }

		[DefaultValue(850)]
		public int CommandLineCodePage
		{ get; set; }

		[DefaultValue(false)]
		public bool CompatibleConsoleMode
		{ get; set; }

		[DefaultValue(true)]
		public bool ConfirmExit
		{ get; set; }

		[DefaultValue(ConnectionConstructorType.NEW_BEHAVIOR)]
		public ConnectionConstructorType ConnectionConstructorType
		{
			get
			{
				return connectionConstructorType;
			}

			set
			{
				connectionConstructorType = value;
				// Pushes the choice into a static on Connection, so it affects every later
				// Connection construction in the process. Whichever Option is assigned last wins,
				// including one being deserialized.
				Connection.ConnectionConstructorType = value;
			}
		}

		[DefaultValue(ConnectionDetailMode.CUSTOMIZABLE)]
		public ConnectionDetailMode ConnectionDetailMode
		{ get; set; }

		/// <summary>
		/// The getter returns a copy. The setter clears the list first, so assigning null leaves no
		/// selected status IDs rather than keeping the old ones.
		/// </summary>
		public string[] ConnectionStatusReportSelectedStatusIDs
		{
			get
			{
				return connectionStatusReportSelectedStatusIDs.ToArray();
			}

			set
			{
				connectionStatusReportSelectedStatusIDs.Clear();

				if (value == null)
				{
					return;
				}

				connectionStatusReportSelectedStatusIDs.AddRange(value);
			}
		}

		[DefaultValue(AllConnectionView.Detail)]
		public AllConnectionView ConnectionView
		{ get; set; }

		/// <summary>
		/// CopyOptionParameters has no DefaultValue or ShouldSerialize method, so its object is
		/// written on every save.
		/// </summary>
		public ConnectionCopyParameters CopyOptionParameters
		{ get; set; }

		[DefaultValue(false)]
		public bool CopyOptionResolveVariables
		{ get; set; }

		public DateTime CreationDate
		{ get; set; }

		[DefaultValue("en-US")]
		public string CurrentLanguage
		{ get; set; }

		/// <summary>
		/// The serialized view of customInstallationPathList. The getter copies the list into a new
		/// array, and the setter filters what it receives.
		/// </summary>
		public CustomInstallationPath[] CustomInstallationPathArray
		{
			get
			{
				return this.customInstallationPathList.ToArray();
			}

			set
			{
				this.customInstallationPathList.Clear();

				if (value == null)
				{
					return;
				}

				foreach (CustomInstallationPath customInstallationPath in value)
				{
					// Entries whose Path is null or empty are dropped, so after a load the list
					// holds only entries with a path. A null element in the array would throw at
					// the Path access.
					if (!string.IsNullOrEmpty(customInstallationPath.Path))
					{
						this.customInstallationPathList.Add(customInstallationPath);
					}
				}
			}
		}

		/// <summary>
		/// Returns the live list. Edits made through it show up in CustomInstallationPathArray on
		/// its next read, and ResetInstallationPaths clears it through this property.
		/// </summary>
		[XmlIgnore]
		public List<CustomInstallationPath> CustomInstallationPathList
		{
			get
			{
				return customInstallationPathList;
			}
		}

		// Misc
		[DefaultValue("")]
		public string CustomSettings
		{ get; set; }

		[DefaultValue("")]
		public string DamewareInstallationPath
		{ get; set; }

		/// <summary>
		/// Returns the shared list itself, so adding or removing through it changes what
		/// EncryptedDataSources writes next. This property is never serialized directly.
		/// </summary>
		[XmlIgnore]
		public SortableBindingList<DataSources.BaseConnectionDataSource> DataSourceList
		{
			get
			{
				return dataSourceList;
			}
		}

		[DefaultValue(DataSourceLocation.APPLICATION_DIRECTORY)]
		public DataSourceLocation DataSourceLocation
		{ get; set; }

		/// <summary>
		/// Names every concrete data-source type XmlSerializer may meet in this array. Serializing
		/// a subclass not listed here makes XmlSerializer fail. ShouldSerializeDataSources returns
		/// false, so these attributes only come into play when the array is read from XML.
		/// </summary>
		[XmlArrayItem(typeof(DataSources.SQLServerConnectionDataSource))]
		[XmlArrayItem(typeof(DataSources.FtpConnectionDataSource))]
		[XmlArrayItem(typeof(DataSources.DropBoxConnectionDataSource))]
		[XmlArrayItem(typeof(DataSources.MariaDBConnectionDataSource))]
		[XmlArrayItem(typeof(DataSources.XmlConnectionDataSource))]
		[XmlArrayItem(typeof(DataSources.MySQLConnectionDataSource))]
		[XmlArrayItem(typeof(DataSources.S3ConnectionDataSource))]
		[XmlArrayItem(typeof(DataSources.DaldevelOnlineDriveConnectionDataSource))]
		[XmlArrayItem(typeof(DataSources.RDMOConnectionDataSource))]
		[XmlArrayItem(typeof(DataSources.SFTPConnectionDataSource))]
		[XmlArrayItem(typeof(DataSources.RDMSConnectionDataSource))]
		[XmlArrayItem(typeof(DataSources.GoogleDriveConnectionDataSource))]
		public DataSources.BaseConnectionDataSource[] DataSources
		{
			get
			{
				// Copies the list into a new array. Callers can reorder or replace array slots
				// without touching dataSourceList, though the data-source objects themselves are
				// shared.
				return new List<DataSources.BaseConnectionDataSource>(dataSourceList).ToArray();
			}

			set
			{
				// Expects a non-null array: the loop below dereferences value, and the list has
				// already been cleared before that happens.
				dataSourceList.Clear();

				foreach (DataSources.BaseConnectionDataSource item in value)
				{
					dataSourceList.Add(item);
				}
				// Sorts by Name with string.CompareOrdinal, which puts uppercase before lowercase
				// and is not culture-aware. For example, the names "alpha" and "Beta" end up in
				// the order "Beta", "alpha", since 'B' (66) sorts before 'a' (97). A null Name
				// sorts before any other name.
				dataSourceList.Sort((x, y) => string.CompareOrdinal(x.Name, y.Name));
			}
		}

		/// <summary>
		/// DBConnectionFileName has no DefaultValue and isn't assigned in the constructor, so it
		/// starts null, and XmlSerializer leaves null strings out of the output.
		/// </summary>
		public string DBConnectionFileName
		{ get; set; }

		/// <summary>
		/// Used as a bit field by IsDebugLevel and compared for exact equality by
		/// ShowCommandLineParams.
		/// </summary>
		[DefaultValue(0)]
		public int DebugLevel
		{ get; set; }

		[DefaultValue(AmazonRegionEndpoint.NORTHAMERICA_CAL)]
		public AmazonRegionEndpoint DefaultAWSConsoleRegion
		{ get; set; }

		[DefaultValue("localhost")]
		public string DefaultCertificateCommonName
		{ get; set; }

		[DefaultValue(CertificateKeySize.KEY2048)]
		public CertificateKeySize DefaultCertificateKeySize
		{ get; set; }

		[DefaultValue(CredentialEntryAction.INTERACTION_REQUIRED)]
		public CredentialEntryAction DefaultCredentialEntryAction
		{ get; set; }

		[DefaultValue(DataEntryAction.INTERACTION_REQUIRED)]
		public DataEntryAction DefaultDataEntryAction
		{ get; set; }

		[DefaultValue(ConnectionDisplayMode.DEFAULT)]
		public ConnectionDisplayMode DefaultDataEntryDisplayMode
		{ get; set; }

		[DefaultValue(DisplayMonitor.DEFAULT)]
		public DisplayMonitor DefaultDisplayMonitor
		{ get; set; }

		[DefaultValue(WebBrowserSubApplication.FIREFOX)]
		public WebBrowserSubApplication DefaultFirefoxEngine
		{ get; set; }

		[DefaultValue(FtpApplication.FILEZILLA)]
		public FtpApplication DefaultFtpApplication
		{ get; set; }

		[DefaultValue(GroupEntryAction.VIEW_GROUP)]
		public GroupEntryAction DefaultGroupEntryAction
		{ get; set; }

		[DefaultValue(WebBrowserApplication.INTERNAL)]
		public WebBrowserApplication DefaultLogMeInApplication
		{ get; set; }

		[DefaultValue("")]
		public string DefaultMailToBody
		{ get; set; }

		[DefaultValue("")]
		public string DefaultMailToSubject
		{ get; set; }

		[DefaultValue("")]
		public string DefaultMD5Hash
		{ get; set; }

		[DefaultValue(true)]
		public bool DefaultOpenEmbedded
		{ get; set; }

		[DefaultValue("")]
		public string DefaultPlayList
		{ get; set; }

		public ProxySettings DefaultProxy
		{ get; set; }

		[DefaultValue(PuttyApplication.EXTERNAL)]
		public PuttyApplication DefaultPuttyApplication
		{ get; set; }

		[DefaultValue(RDPClientSpec.IE11)]
		public RDPClientSpec DefaultRDPClientSpec
		{ get; set; }

		[DefaultValue("")]
		public string DefaultSaveAsDocumentPath
		{ get; set; }

		[DefaultValue("")]
		public string DefaultScreenShotFolder
		{ get; set; }

		[DefaultValue(VNCType.REALVNC_NG)]
		public VNCType DefaultVNCApplication
		{ get; set; }

		[DefaultValue(VNCSelectDisplayMode.CANCEL_IF_UNSUPPORTED)]
		public VNCSelectDisplayMode DefaultVNCSelectDisplayMode
		{ get; set; }

		[DefaultValue(WebBrowserApplication.INTERNAL)]
		public WebBrowserApplication DefaultWebBrowserApplication
		{ get; set; }

		/// <summary>
		/// Returns the live list. The setter clears and refills it, so assigning null throws from
		/// AddRange after the list has already been emptied. Assigning the property its own list
		/// also leaves it empty, because Clear runs before AddRange reads the source.
		/// </summary>
		public List<string> DeleteOnStartUp
		{
			get
			{
				return deleteOnStartUp;
			}

			set
			{
				this.deleteOnStartUp.Clear();
				this.deleteOnStartUp.AddRange(value);
			}
		}

		[DefaultValue(300)]
		public int DetailsRefreshDelay
		{ get; set; }

		[DefaultValue(false)]
		public bool DisableAnalytics
		{ get; set; }

		[DefaultValue(false)]
		public bool DisableAutoUpdate
		{ get; set; }

		[DefaultValue(false)]
		public bool DisableBackgroundRefresh
		{ get; set; }

		[DefaultValue(false)]
		public bool DisableCustomImages
		{ get; set; }

		[DefaultValue(false)]
		public bool DisableDragAndDrop
		{ get; set; }

		[DefaultValue(false)]
		public bool DisableEmbeddedRDPErrorMessage
		{ get; set; }

		/// <summary>
		/// Global setting to disable escape to close session
		/// </summary>
		[DefaultValue(false)]
		public bool DisableEscapeCloseHotKey
		{ get; set; }

		[DefaultValue(false)]
		public bool DisableExecuteTypingMacroBalloon
		{ get; set; }

		[DefaultValue(false)]
		public bool DisableHttpLinker
		{ get; set; }

		[DefaultValue(false)]
		public bool DisableHttpLinkerPrivateVault
		{ get; set; }

		[DefaultValue(false)]
		public bool DisableInternetCheck
		{ get; set; }

		[DefaultValue(false)]
		public bool DisableLockRibbonQuickToolBar
		{ get; set; }

		[DefaultValue(false)]
		public bool DisableLogoffConfirmationMessage
		{ get; set; }

		[DefaultValue(false)]
		public bool DisableMultiThreadLoading
		{ get; set; }

		[DefaultValue(false)]
		public bool DisableOfflineMultiThread
		{ get; set; }

		[DefaultValue(false)]
		public bool DisableOpenOnEnterKey
		{ get; set; }

		/// <summary>
		/// disables the 'devices And resources - Local Devices - Drives' parameter in RDP sessions.
		/// </summary>
		[DefaultValue(false)]
		public bool DisableRDPLocalDevices
		{ get; set; }

		/// <summary>
		/// RDP embedded window size restore after windows state change (minimize, maximize,etc)
		/// </summary>
		[DefaultValue(false)]
		public bool DisableRDPWinposstr
		{ get; set; }

		[DefaultValue(false)]
		public bool DisableRibbon
		{ get; set; }

		[DefaultValue(false)]
		public bool DisableRibbonQuickToolBar
		{ get; set; }

		[DefaultValue(false)]
		public bool DisableScrollbarTheme
		{ get; set; }

		/// <summary>
		/// Expand folder on connection's filter result
		/// </summary>
		[DefaultValue(false)]
		public bool DisableSmartAutoExpandFilter
		{ get; set; }

		[DefaultValue(false)]
		public bool DisableSmartTrayIconPosition
		{ get; set; }

		[DefaultValue(false)]
		public bool DisableStackTrace
		{ get; set; }

		[DefaultValue(false)]
		public bool DontShowFreeUpgradePeriodOver
		{ get; set; }

		[DefaultValue(" - Copy")]
		public string DuplicateEntrySuffix
		{ get; set; }

		[DefaultValue(false)]
		public bool EditionSelected
		{ get; set; }

		[DefaultValue(1200)]
		public int EmbeddedDelay
		{ get; set; }

		[DefaultValue(310)]
		public int EmbeddedSplitterDistance
		{ get; set; }

		[DefaultValue(true)]
		public bool EnableActionQueue
		{ get; set; }

		[DefaultValue(false)]
		public bool EnableOfflineReadWriteLocks
		{ get; set; }

		/// <summary>
		/// Enable Selection In Description TextBox
		/// </summary>
		[DefaultValue(false)]
		public bool EnableSelectionInDescription
		{ get; set; }

		/// <summary>
		/// The form in which data sources are actually saved. The getter turns each source into one
		/// encrypted string. The setter reverses that and rebuilds dataSourceList, skipping any
		/// entry that fails to decode.
		/// </summary>
		public string[] EncryptedDataSources
		{
			get
			{
				List<string> result = new List<string>();
				// Iterates the copied array from DataSources, so dataSourceList itself isn't
				// enumerated while the loop runs.
				foreach (DataSources.BaseConnectionDataSource s in this.DataSources)
				{
					// Reading this property changes state: before each source is serialized, three
					// of its fields are overwritten with the current values from ProtocolManager.
					s.VersionStamp = ProtocolManager.VersionStamp;
					s.Yubikey = ProtocolManager.Yubikey;
					s.GoogleAuthenticator = ProtocolManager.GoogleAuthenticator;
					// Plain text format is "Type:" + class name + "|" + serialized object. For
					// example, an XmlConnectionDataSource becomes "Type:XmlConnectionDataSource|"
					// followed by its serialized text. Only the first "|" is treated as the
					// separator on load, so the serialized part may itself contain "|".
					string sToEncrypt = "Type:" + s.GetType().Name + "|" + SerializationManager.SaveObjectToString(s);
					// Each source is encrypted separately with the internal key, so one entry that
					// cannot be decoded on load does not stop the others from loading.
					sToEncrypt = EncryptionManager.EncryptBasic(sToEncrypt, GetInternalPassword());
					result.Add(sToEncrypt);
				}
				return result.ToArray();
			}

			set
			{
				// Null or empty input returns before the clear, so previously loaded sources are
				// kept. The other array setters in this class do the opposite and empty their
				// list.
				if (value == null || value.Length == 0)
				{
					return;
				}

				this.dataSourceList.Clear();

				foreach (string s in value)
				{
					try
					{
						string decString = EncryptionManager.DecryptBasic(s, GetInternalPassword());
						// If the decrypted text has no "|", IndexOf returns -1 and Substring(0,
						// -1) throws. The catch below then skips that entry. If decryption yields
						// null, the IndexOf call throws instead and the entry is skipped the same
						// way.
						int iTypeSeparatorIndex = decString.IndexOf("|", StringComparison.Ordinal);
						string typeString = decString.Substring(0, iTypeSeparatorIndex);
						string subString = decString.Substring(iTypeSeparatorIndex + 1);
						// Strips the "Type:" prefix and trims, then looks the type up by its
						// simple class name. For example, "Type:SFTPConnectionDataSource" becomes
						// the lookup key "SFTPConnectionDataSource".
						Type t = DataSourceTypeManager.FindType(typeString.Replace("Type:", string.Empty).Trim());
						// An unknown type is only logged here; it does not skip the entry, and the
						// load call below still runs with the null type.
						if (t == null)
						{
							LogManager.LogDebug(Resources.TYP_FORM_SESSION_SOURCE_UNKNOWN, RemoteDesktopManager.DebugLevel.GENERAL, false);
						}
						// Only a result that is a BaseConnectionDataSource is added. Anything else
						// is dropped without a log entry.
						if (SerializationManager.LoadObjectFromString(subString, t, false, null) is DataSources.BaseConnectionDataSource source)
						{
							dataSourceList.Add(source);
						}
					}
					catch (Exception e)
					{
						// Logs the exception and moves on to the next string, so a partly corrupt
						// array still loads every entry that decodes.
						LogManager.LogDebug(e);
					}
				}
				// Applies the same ordinal Name sort as the DataSources setter, so both load paths
				// leave the list in the same order.
				this.dataSourceList.Sort((x, y) => string.CompareOrdinal(x.Name, y.Name));
			}
		}

		[DefaultValue("")]
		public string EncryptionInfo
		{ get; set; }

		[DefaultValue(RDPEngineMac.RDP)]
		public RDPEngineMac EngineMac
		{ get; set; }

		[DefaultValue(true)]
		public bool EnsureKeePassPresent
		{ get; set; }

		[DefaultValue(true)]
		public bool EnsurePasswordVaultManagerPresent
		{ get; set; }

		[DefaultValue("")]
		public string ErrorCompany
		{ get; set; }

		[DefaultValue("")]
		public string ErrorEmail
		{ get; set; }

		// Miscelaneous
		[DefaultValue("")]
		public string ErrorName
		{ get; set; }

		/// <summary>
		/// The serialized twin of excludedTypes, which IsExludedType searches. The getter returns a
		/// copy, and assigning null clears the list.
		/// </summary>
		public string[] ExcludedTypes
		{
			get
			{
				return excludedTypes.ToArray();
			}

			set
			{
				excludedTypes.Clear();

				if (value == null)
				{
					return;
				}

				excludedTypes.AddRange(value);
			}
		}

		/// <summary>
		/// Unlike CustomInstallationPathArray, this setter keeps entries whose Path is empty, and
		/// it works through the ExecutableOverrideList property rather than the field.
		/// </summary>
		public CustomInstallationPath[] ExecutableOverrideArray
		{
			get
			{
				return this.ExecutableOverrideList.ToArray();
			}

			set
			{
				this.ExecutableOverrideList.Clear();

				if (value == null)
				{
					return;
				}

				this.ExecutableOverrideList.AddRange(value);
			}
		}

		[XmlIgnore]
		public List<CustomInstallationPath> ExecutableOverrideList
		{
			get
			{
				return executableOverrideList;
			}
		}

		/// <summary>
		/// Expand selected node in FormSelection Treeview
		/// </summary>
		[DefaultValue(false)]
		public bool ExpandSelectionTreeView
		{ get; set; }

		[DefaultValue(false)]
		public bool FavoriteApplyFilter
		{ get; set; }

		[DefaultValue(AllConnectionView.List)]
		public AllConnectionView FavoriteConnectionView
		{ get; set; }

		[DefaultValue(true)]
		public bool FavoriteShowSubConnections
		{ get; set; }

		// FileZilla
		[DefaultValue("")]
		public string FilezillaInstallationPath { get; set; }

		/// <summary>
		/// Skips entries that are null, empty or whitespace only, but keeps the original untrimmed
		/// text of the others. For example, the list [" web ", "  ", null, "db"] is saved as [" web
		/// ", "db"].
		/// </summary>
		public string[] FilterArray
		{
			get
			{
				List<string> result = new List<string>();

				foreach (string filter in Filters)
				{
					string value = StringUtils.NullToEmpty(filter).Trim();

					if (!string.IsNullOrEmpty(value))
					{
						result.Add(filter);
					}
				}

				return result.ToArray();
			}

			set
			{
				// Stores the values exactly as given, blanks included. Blanks are removed only on
				// the next read of this property.
				filters.Clear();

				if (value == null)
				{
					return;
				}

				foreach (string filter in value)
				{
					filters.Add(filter);
				}
			}
		}

		[DefaultValue(300)]
		public int FilterInterval
		{ get; set; }

		[DefaultValue(FilterLocation.IN_THE_FILTER_SECTION)]
		public FilterLocation FilterLocation
		{ get; set; }

		[DefaultValue(10)]
		public int FilterMaxItem
		{ get; set; }

		/// <summary>
		/// Returns the live list behind FilterArray. Blank entries added here stay in memory but
		/// are not saved.
		/// </summary>
		[XmlIgnore]
		public SortableBindingList<string> Filters
		{
			get
			{
				return filters;
			}
		}

		[DefaultValue(true)]
		public bool FindRDPGatewayInWindowsVault
		{ get; set; }

		[DefaultValue("")]
		public string FirefoxInstallationPath
		{ get; set; }

		[DefaultValue(false)]
		public bool FocusListByDefault
		{ get; set; }

		[DefaultValue(true)]
		public bool ForceFullReconnectWithRDPGateway
		{ get; set; }

		[DefaultValue(DefaultBoolean.DEFAULT)]
		public DefaultBoolean ForceLocalhostWithDynamicPort
		{ get; set; }

		[DefaultValue(false)]
		public bool ForceShowSessionListAtStartup
		{ get; set; }

		[DefaultValue(false)]
		public bool ForceUpdate
		{ get; set; }

		[DefaultValue(ConnectionLogGridDateKind.CREATION_DATE)]
		public ConnectionLogGridDateKind FreConnectionLogListGridDateKind
		{ get; set; }

		[DefaultValue(true)]
		public bool FreDashBoardHorizontalSplitterCollapsed
		{ get; set; }

		[DefaultValue(0)]
		public int FreDashBoardHorizontalSplitterDistance
		{ get; set; }

		[DefaultValue(0)]
		public int FreDashBoardVerticalSplitterDistance
		{ get; set; }

		[DefaultValue(ValsaLinCodecLevel.HIGH)]
		public ValsaLinCodecLevel ValsaLinCodecLevel
		{ get; set; }

		[DefaultValue(ValsaLinGatewayTransport.SMART)]
		public ValsaLinGatewayTransport ValsaLinGatewayTransport
		{ get; set; }

		//Google Authenticator
		[DefaultValue("")]
		public string GoogleAuthenticatorAccountNameOverride
		{ get; set; }

		[DefaultValue("")]
		public string GoogleChromeInstallationPath
		{ get; set; }

		[DefaultValue(true)]
		public bool GrabInput
		{ get; set; }

		[DefaultValue(AllConnectionView.List)]
		public AllConnectionView GroupConnectionView
		{ get; set; }

		[DefaultValue(250)]
		public int GroupDashboardDisplayMax
		{ get; set; }

		[DefaultValue(GroupDashboardDisplayMode.NORMAL)]
		public GroupDashboardDisplayMode GroupDashboardDisplayMode
		{ get; set; }

		[DefaultValue(false)]
		public bool HideConnectionMacroScriptPanel
		{ get; set; }

		[DefaultValue(false)]
		public bool HideDetailsPanel
		{ get; set; }

		[DefaultValue(false)]
		public bool HideLastOpenedPlayListInPlayListManagement
		{ get; set; }

		[DefaultValue(false)]
		public bool HideMdiOverflow
		{ get; set; }

		[DefaultValue(false)]
		public bool HideVersionLabel
		{ get; set; }

		[DefaultValue(false)]
		public bool HighlightActiveTab
		{ get; set; }

		[DefaultValue("")]
		public string HpRGSInstallationPath
		{ get; set; }

		[DefaultValue("")]
		public string HyperVInstallationPath
		{ get; set; }

		[DefaultValue(false)]
		public bool IncludeAddressInFilter
		{ get; set; }

		[DefaultValue(false)]
		public bool IncludeCellInFilter
		{ get; set; }

		[DefaultValue(false)]
		public bool IncludeCityInFilter
		{ get; set; }

		[DefaultValue(false)]
		public bool IncludeCompanyInFilter
		{ get; set; }

		[DefaultValue(false)]
		public bool IncludeContactNameInFilter
		{ get; set; }

		[DefaultValue(false)]
		public bool IncludeContactReferenceInFilter
		{ get; set; }

		[DefaultValue(true)]
		public bool IncludeContactsInFilter
		{ get; set; }

		[DefaultValue(false)]
		public bool IncludeCountryInFilter
		{ get; set; }

		[DefaultValue(true)]
		public bool IncludeCredentialsInFilter
		{ get; set; }

		[DefaultValue(false)]
		public bool IncludeCustomerNumberInFilter
		{ get; set; }

		[DefaultValue(false)]
		public bool IncludeCustomInFilter
		{ get; set; }

		[DefaultValue(true)]
		public bool IncludeDataEntryInFilter
		{ get; set; }

		[DefaultValue(false)]
		public bool IncludeDescriptionInFilter
		{ get; set; }

		[DefaultValue(true)]
		public bool IncludeDocumentsInFilter
		{ get; set; }

		[DefaultValue(false)]
		public bool IncludeDomainInFilter
		{ get; set; }

		[DefaultValue(false)]
		public bool IncludeEmailInFilter
		{ get; set; }

		[DefaultValue(true)]
		public bool IncludeExpiredEntryInReport
		{ get; set; }

		[DefaultValue(true)]
		public bool IncludeExpiredPassportInReport
		{ get; set; }

		[DefaultValue(true)]
		public bool IncludeExpiredSoftwareRenewalInReport
		{ get; set; }

		[DefaultValue(true)]
		public bool IncludeExpiredWarrantyInReport
		{ get; set; }

		[DefaultValue(true)]
		public bool IncludeExpiringEntryInReport
		{ get; set; }

		[DefaultValue(true)]
		public bool IncludeExpiringPassportInReport
		{ get; set; }

		[DefaultValue(true)]
		public bool IncludeExpiringSoftwareRenewalInReport
		{ get; set; }

		[DefaultValue(true)]
		public bool IncludeExpiringWarrantyInReport
		{ get; set; }

		[DefaultValue(false)]
		public bool IncludeFaxInFilter
		{ get; set; }

		[DefaultValue(false)]
		public bool IncludeGroupInFilter
		{ get; set; }

		[DefaultValue(false)]
		public bool IncludeHostInFilter
		{ get; set; }

		[DefaultValue(false)]
		public bool IncludeInformationNotesInFilter
		{ get; set; }

		[DefaultValue(false)]
		public bool IncludeKeywordInFilter
		{ get; set; }

		[DefaultValue(false)]
		public bool IncludeOnlyFavoriteOnlyInFilter
		{ get; set; }

		[DefaultValue(false)]
		public bool IncludePhoneInFilter
		{ get; set; }

		[DefaultValue(true)]
		public bool IncludeSessionsInFilter
		{ get; set; }

		[DefaultValue(true)]
		public bool IncludeSessionToolsInFilter
		{ get; set; }

		[DefaultValue(false)]
		public bool IncludeStateInFilter
		{ get; set; }

		[DefaultValue(true)]
		public bool IncludeStatusMessageInReport
		{ get; set; }

		[DefaultValue(false)]
		public bool IncludeSubConnectionsInFilter
		{ get; set; }

		[DefaultValue(false)]
		public bool IncludeTypeInFilter
		{ get; set; }

		[DefaultValue(false)]
		public bool IncludeUserNameInFilter
		{ get; set; }

		[DefaultValue(true)]
		public bool IncludeVPNInFilter
		{ get; set; }

		[DefaultValue(false)]
		public bool IncludeWorkPhoneInFilter
		{ get; set; }

		[DefaultValue(false)]
		public bool IncludeZipCodeInFilter
		{ get; set; }

		[DefaultValue(false)]
		public bool InternalRDPCertificateVerification
		{ get; set; }

		public InventoryOption Inventory
		{ get; set; }

		[DefaultValue(3)]
		public int IsOnlineVPNPacketCount
		{ get; set; }

		[DefaultValue(60)]
		public int KeePassDelay
		{ get; set; }

		[DefaultValue("")]
		public string KeePassInstallationPath
		{ get; set; }

		[DefaultValue(false)]
		public bool LargeFont
		{ get; set; }

		[DefaultValue("")]
		public string LastOpenedPlayList
		{ get; set; }

		/// <summary>
		/// The live list behind ListViewColumnsArray, kept in the connectionColumns field.
		/// </summary>
		[XmlIgnore]
		public List<string> ListViewColumns
		{
			get
			{
				return connectionColumns;
			}
		}

		/// <summary>
		/// The getter returns a copy of ListViewColumns. The setter clears that list and, when
		/// value isn't null, adds every element unchanged, including duplicates and blanks.
		/// </summary>
		public string[] ListViewColumnsArray
		{
			get
			{
				return ListViewColumns.ToArray();
			}

			set
			{
				ListViewColumns.Clear();

				if (value == null)
				{
					return;
				}

				ListViewColumns.AddRange(value);
			}
		}

		/// <summary>
		/// A plain-text view over RDMOSafePassword, which is the only form ever saved. Each read
		/// decrypts with the internal key, and each write re-encrypts.
		/// </summary>
		[XmlIgnore]
		public string RDMOPassword
		{
			get
			{
				// An empty stored value reads back as empty without calling DecryptBasic.
				if (string.IsNullOrEmpty(RDMOSafePassword))
				{
					return string.Empty;
				}
				else
				{
					return (EncryptionManager.DecryptBasic(RDMOSafePassword, GetInternalPassword()));
				}
			}

			set
			{
				// Setting null or an empty string clears the stored value instead of encrypting
				// it, so an empty password and no password are stored the same way.
				if (string.IsNullOrEmpty(value))
				{
					RDMOSafePassword = string.Empty;
				}
				else
				{
					RDMOSafePassword = (EncryptionManager.EncryptBasic(value, GetInternalPassword()));
				}
			}
		}

		/// <summary>
		/// LoadCredentialsInSessions has no DefaultValue attribute and isn't set in the
		/// constructor, so it starts false and is written on every save.
		/// </summary>
		public bool LoadCredentialsInSessions
		{ get; set; }

		[DefaultValue(true)]
		public bool LoadSessionToolInSessions
		{ get; set; }

		[DefaultValue(true)]
		public bool LoadSubConnectionInTreeView
		{ get; set; }

		[DefaultValue(DateFilter.ALL)]
		public DateFilter LocalLogDateFilter
		{ get; set; }

		[DefaultValue(true)]
		public bool LocalLogDateUsed
		{ get; set; }

		[DefaultValue(false)]
		public bool LocalLogErrorSilentUsed
		{ get; set; }

		[DefaultValue(false)]
		public bool LocalLogErrorUsed
		{ get; set; }

		[DefaultValue(false)]
		public bool LocalLogFatalErrorUsed
		{ get; set; }

		[DefaultValue(false)]
		public bool LocalLogInfoUsed
		{ get; set; }

		[DefaultValue("")]
		public string LocalLogMessage
		{ get; set; }

		[DefaultValue(false)]
		public bool LocalLogMessageUsed
		{ get; set; }

		[DefaultValue(LocalLogRecordType.ALL)]
		public LocalLogRecordType LocalLogRecord
		{ get; set; }

		[DefaultValue("")]
		public string LocalLogVersion
		{ get; set; }

		[DefaultValue(false)]
		public bool LocalLogVersionUsed
		{ get; set; }

		[DefaultValue(LogConnectionType.ON_EXIT)]
		public LogConnectionType LogConnection
		{ get; set; }

		[DefaultValue(DateFilter.ALL)]
		public DateFilter LogGlobalDateFilter
		{ get; set; }

		[DefaultValue(ConnectionLogGridDateKind.CREATION_DATE)]
		public ConnectionLogGridDateKind LogGlobalDateKind
		{ get; set; }

		[DefaultValue(true)]
		public bool LogGlobalDateUsed
		{ get; set; }

		[DefaultValue("")]
		public string LogGlobalGroupName
		{ get; set; }

		[DefaultValue("")]
		public string LogGlobalMachineName
		{ get; set; }

		[DefaultValue("")]
		public string LogGlobalMessage
		{ get; set; }

		[DefaultValue("")]
		public string LogGlobalOnCloseComments
		{ get; set; }

		[DefaultValue("")]
		public string LogGlobalOnOpenComments
		{ get; set; }

		[DefaultValue("")]
		public string LogGlobalUserName
		{ get; set; }

		[DefaultValue(400)]
		public int LogMeInProcessTime
		{ get; set; }

		[DefaultValue(10)]
		public int LogMessageFilterMaxItem
		{ get; set; }

		[XmlIgnore]
		public SortableBindingList<string> LogMessageFilters
		{
			get
			{
				return logMessageFilters;
			}
		}

		/// <summary>
		/// Filters and keeps entries the same way as FilterArray. For example, ["error", "", "  x"]
		/// is saved as ["error", "  x"].
		/// </summary>
		public string[] LogMessageFiltersArray
		{
			get
			{
				List<string> result = new List<string>();

				foreach (string logMessageFilter in LogMessageFilters)
				{
					string value = StringUtils.NullToEmpty(logMessageFilter).Trim();

					if (!string.IsNullOrEmpty(value))
					{
						result.Add(logMessageFilter);
					}
				}

				return result.ToArray();
			}

			set
			{
				logMessageFilters.Clear();

				if (value == null)
				{
					return;
				}

				foreach (string filter in value)
				{
					logMessageFilters.Add(filter);
				}
			}
		}

		// General
		[DefaultValue(0)]
		public int MainFormMinimalHeight
		{ get; set; }

		[DefaultValue(0)]
		public int MainFormMinimalWidth
		{ get; set; }

		[DefaultValue(false)]
		public bool MinimizeOnClose
		{ get; set; }

		[DefaultValue(false)]
		public bool MinimizeOnOpenExternal
		{ get; set; }

		[DefaultValue(MissingAddOnDirective.DONT_SAVE)]
		public MissingAddOnDirective MissingAddOnDirective
		{ get; set; }

		[DefaultValue(AllConnectionView.Detail)]
		public AllConnectionView MRUConnectionView
		{ get; set; }

		[DefaultValue(10)]
		public int MRUMaxItem
		{ get; set; }

		[DefaultValue(10)]
		public int MRUPasswordPatternMaxItem
		{ get; set; }

		// Connection Warning
		[DefaultValue(true)]
		public bool MultiOpenConnectionWarning
		{ get; set; }

		[DefaultValue(1)]
		public int MultiOpenConnectionWarningCount
		{ get; set; }

		[DefaultValue(false)]
		public bool NetworkScanEditImported
		{ get; set; }

		[DefaultValue(true)]
		public bool NetworkScanResolveIP
		{ get; set; }

		[DefaultValue(30)]
		public int NotificationExpiringDays
		{ get; set; }

		[DefaultValue(30)]
		public int NotificationExpiringPassportDays
		{ get; set; }

		[DefaultValue(30)]
		public int NotificationExpiringSoftwareRenewalDays
		{ get; set; }

		[DefaultValue(30)]
		public int NotificationExpiringWarrantyDays
		{ get; set; }

		[DefaultValue(OfflineEngineType.DALDEVEL)]
		public OfflineEngineType OfflineEngineType
		{ get; set; }

		[DefaultValue(false)]
		public bool OfflineNtfsEncryption
		{ get; set; }

		/// <summary>
		/// Each read builds a new SecureString from the decrypted OfflineSafePassword. The password
		/// also passes through an ordinary string along the way.
		/// </summary>
		[XmlIgnore]
		public SecureString OfflinePassword
		{
			get
			{
				if (string.IsNullOrEmpty(OfflineSafePassword))
				{
					return StringUtils.ToSecureString(string.Empty);
				}
				else
				{
					return StringUtils.ToSecureString(EncryptionManager.DecryptBasic(OfflineSafePassword, GetInternalPassword()));
				}
			}

			set
			{
				if (string.IsNullOrEmpty(StringUtils.FromSecureString(value)))
				{
					OfflineSafePassword = string.Empty;
				}
				else
				{
					// FromSecureString is called a second time here to get the text to encrypt;
					// the result of the emptiness test above isn't reused.
					OfflineSafePassword = (EncryptionManager.EncryptBasic(StringUtils.FromSecureString(value),
					                                                      GetInternalPassword()));
				}
			}
		}

		/// <summary>
		/// The encrypted form behind OfflinePassword and the only one saved. An empty string means
		/// no offline password.
		/// </summary>
		[DefaultValue("")]
		public string OfflineSafePassword
		{ get; set; }

		[DefaultValue(OfflineSecurity.NO_ENCRYPTION)]
		public OfflineSecurity OfflineSecurity
		{ get; set; }

		[DefaultValue(false)]
		public bool OldUI
		{ get; set; }

		[DefaultValue(10000)]
		public int OpenedConnectionAutoRefreshInterval
		{ get; set; }

		[DefaultValue(OpenedConnectionSource.ALL)]
		public OpenedConnectionSource OpenedConnectionSource
		{ get; set; }

		[DefaultValue(AllConnectionView.Detail)]
		public AllConnectionView OpenedConnectionView
		{ get; set; }

		[DefaultValue(true)]
		public bool OpenSessionShortcutSilent
		{ get; set; }

		[DefaultValue("")]
		public string OptionMigrationVersion
		{ get; set; }

		/// <summary>
		/// The setter replaces the list reference instead of refilling it. A null value would make
		/// ShouldSerializePasswordConfigurationTemplates throw when it reads Count.
		/// </summary>
		public List<PasswordConfiguration> PasswordConfigurationTemplates
		{
			get
			{
				return passwordConfigurationTemplates;
			}

			set
			{
				passwordConfigurationTemplates = value;
			}
		}

		public PasswordConfiguration PasswordGenerator
		{
			get
			{
				return passwordGenerator;
			}

			set
			{
				passwordGenerator = value;
			}
		}

		[DefaultValue("")]
		public string PasswordVaultManagerInstallationPath
		{ get; set; }

		//PC Anywhere
		[DefaultValue("")]
		public string PCAnywhereInstallationPath
		{ get; set; }

		[DefaultValue("")]
		public string PCAnywherePath
		{ get; set; }

		[DefaultValue(false)]
		public bool PersonalApplyFilter
		{ get; set; }

		[DefaultValue(AllConnectionView.Detail)]
		public AllConnectionView PersonalConnectionView
		{ get; set; }

		[DefaultValue(PingConnectionMethod.ARP)]
		public PingConnectionMethod PingConnectionMethod
		{ get; set; }

		[DefaultValue(PingConnectionMode.ONLY_SELECTED_CONNECTION)]
		public PingConnectionMode PingConnectionMode
		{ get; set; }

		[DefaultValue(false)]
		public bool PingContinuousUndocked
		{ get; set; }

		[DefaultValue(500)]
		public int PingContinuousWaitTime
		{ get; set; }

		[DefaultValue(100)]
		public int PingTimeout
		{ get; set; }

		[DefaultValue(true)]
		public bool PlayListConfirmationAtStartup
		{ get; set; }

		[DefaultValue(5)]
		public int PortScanTimeout
		{ get; set; }

		[DefaultValue("")]
		public string PowerShellInstallationPath
		{ get; set; }

		[DefaultValue(PrivateVaultGlobalAvailability.ALLOW_ALL)]
		public PrivateVaultGlobalAvailability PrivateVaultGlobalAvailability
		{ get; set; }

		[DefaultValue(1)]
		public int ProfilerLevel
		{ get; set; }

		[DefaultValue(true)]
		public bool PromptForCredentialsOnEmptyPrivateVaultSearchResult
		{ get; set; }

		[DefaultValue(false)]
		public bool PromptForOfflineAccess
		{ get; set; }

		[DefaultValue("")]
		public string PSExecInstallationPath
		{ get; set; }

		//Putty
		[DefaultValue("")]
		public string PuttyInstallationPath
		{ get; set; }

		/// <summary>
		/// The live list behind QuickConnectArray. Its getter applies the same blank filtering as
		/// FilterArray.
		/// </summary>
		[XmlIgnore]
		public SortableBindingList<string> QuickConnect
		{
			get
			{
				return quickConnect;
			}
		}

		/// <summary>
		/// On save, null or whitespace-only items are dropped and the others keep their original
		/// text. The setter stores the incoming array as given.
		/// </summary>
		public string[] QuickConnectArray
		{
			get
			{
				List<string> result = new List<string>();

				foreach (string item in QuickConnect)
				{
					string value = StringUtils.NullToEmpty(item).Trim();

					if (!string.IsNullOrEmpty(value))
					{
						result.Add(item);
					}
				}

				return result.ToArray();
			}

			set
			{
				quickConnect.Clear();

				if (value == null)
				{
					return;
				}

				foreach (string filter in value)
				{
					quickConnect.Add(filter);
				}
			}
		}

		[DefaultValue(10)]
		public int QuickConnectMaxItem
		{ get; set; }

		[DefaultValue("Quick connect - ")]
		public string QuickConnectPrefix
		{ get; set; }

		[DefaultValue(true)]
		public bool QuickConnectSorted
		{ get; set; }

		[DefaultValue("RDP")]
		public string QuickConnectType
		{ get; set; }

		//Radmin
		[DefaultValue("")]
		public string RadminInstallationPath
		{ get; set; }

		// Used to pass addtionnal parameters for the RD client
		[DefaultValue("")]
		public string RDClientAdditionalParameters
		{ get; set; }

		[DefaultValue("")]
		public string RDClientInstallationPath
		{ get; set; }

		[DefaultValue(false)]
		public bool RDMOAutomaticSignIn
		{ get; set; }

		/// <summary>
		/// The encrypted form written to XML for RDMOPassword. Setting it directly bypasses
		/// encryption, so it must already hold text produced by EncryptBasic with the internal key.
		/// </summary>
		[DefaultValue("")]
		public string RDMOSafePassword
		{ get; set; }

		[DefaultValue(true)]
		public bool RDMOSyncDataSources
		{ get; set; }

		/// <summary>
		/// Never returns null or empty.
		/// </summary>
		[DefaultValue("https://cloud.vendor.example")]
		public string RDMOUrl
		{
			get
			{
				// Assigning "" or null makes the getter return the fallback literal. Because that
				// equals the DefaultValue, XmlSerializer omits the element, and a reload yields
				// the same fallback.
				if (string.IsNullOrEmpty(this.rdmoUrl))
				{
					return "https://cloud.vendor.example";
				}
				else
				{
					return rdmoUrl;
				}
			}

			set
			{
				rdmoUrl = value;
			}
		}

		//RDM
		[DefaultValue("")]
		public string RDMOUserName
		{ get; set; }

		[DefaultValue("")]
		public string RDPApplicationPathOverride
		{ get; set; }

		[DefaultValue(ConnectionDisplayMode.EMBEDDED)]
		public ConnectionDisplayMode RDPDisplayMode
		{ get; set; }

		[DefaultValue(DisplayMonitor.LOCKED)]
		public DisplayMonitor RDPDisplayMonitor
		{ get; set; }

		[DefaultValue(RDPLogOffMethod.RDM)]
		public RDPLogOffMethod RDPLogOffMethod
		{ get; set; }

		[DefaultValue(false)]
		public bool RDPOpenPromptCredentialHandleByHost
		{ get; set; }

		[DefaultValue(true)]
		public bool RDPSmartSizingStreched
		{ get; set; }

		[DefaultValue(RDPVersion.RDC_91)]
		public RDPVersion RDPVersion
		{ get; set; }

		[DefaultValue(false)]
		public bool ReconnectOnDoubleClick
		{ get; set; }

		[DefaultValue(true)]
		public bool RefreshBeforeEdit
		{ get; set; }

		[DefaultValue("")]
		public string RegistrationEmail
		{ get; set; }

		[DefaultValue("")]
		public string RegistrationName
		{ get; set; }

		[DefaultValue("")]
		public string RegistrationSerial
		{ get; set; }

		//Remote Assistance
		[DefaultValue("")]
		public string RemoteAssistanceInstallationPath
		{ get; set; }

		[DefaultValue(DateFilter.TODAY)]
		public DateFilter RemoteEventDateFilter
		{ get; set; }

		[DefaultValue(RemoteEventLog.SYSTEM)]
		public RemoteEventLog RemoteEventLog
		{ get; set; }

		[DefaultValue(RemoteEventType.NONE)]
		public RemoteEventType RemoteEventType
		{ get; set; }

		[DefaultValue("")]
		public string RemoteToolsCustomProxyServerHost
		{ get; set; }

		[DefaultValue(8999)]
		public int RemoteToolsCustomProxyServerPort
		{ get; set; }

		[DefaultValue(RemoteCommandMode.JUST_MY_COMMAND)]
		public RemoteCommandMode RemoteToolsMode
		{ get; set; }

		[DefaultValue(true)]
		public bool RemoveCarriageReturnsInDescriptionColumns
		{ get; set; }

		[DefaultValue(true)]
		public bool ReOpenLastDatasource
		{ get; set; }

		[DefaultValue(true)]
		public bool ResetFilterSettings
		{ get; set; }

		[DefaultValue(true)]
		public bool ResetNavigationPaneLayout
		{ get; set; }

		[DefaultValue(true)]
		public bool ResetQuickAccessToolBarLayout
		{ get; set; }

		[DefaultValue(true)]
		public bool ResetTreeColumns
		{ get; set; }

		[DefaultValue(true)]
		public bool ResetWindowsLayout
		{ get; set; }

		[DefaultValue(true)]
		public bool RibbonExpanded
		{ get; set; }

		[DefaultValue("")]
		public string RoboFormDevideId
		{ get; set; }

		//Safari
		[DefaultValue("")]
		public string SafariInstallationPath
		{ get; set; }

		/// <summary>
		/// Null filters are left out on read, while the setter stores nulls as given. A saved file
		/// therefore never contains null entries, even if the list did.
		/// </summary>
		public LogFilter[] SavedLogFilterArray
		{
			get
			{
				List<LogFilter> result = new List<LogFilter>();

				foreach (LogFilter filter in SavedLogFilterList)
				{
					if (filter != null)
					{
						result.Add(filter);
					}
				}

				return result.ToArray();
			}

			set
			{
				savedLogFilterList.Clear();

				if (value == null)
				{
					return;
				}

				foreach (LogFilter filter in value)
				{
					savedLogFilterList.Add(filter);
				}
			}
		}

		/// <summary>
		/// The live list behind SavedLogFilterArray.
		/// </summary>
		[XmlIgnore]
		public List<LogFilter> SavedLogFilterList
		{
			get
			{
				return savedLogFilterList;
			}
		}

		[DefaultValue(ScreenConnectVersion.V6_WINDOWS_1)]
		public ScreenConnectVersion ScreenConnectVersion
		{ get; set; }

		[DefaultValue(94)]
		public int ScreenshotJpegQuality
		{ get; set; }

		[DefaultValue(ConnectionCategory.SHARED_DATA_SOURCE)]
		public ConnectionCategory SelectedNewEntryConnectionCategory
		{ get; set; }

		[DefaultValue("")]
		public string SelectedNewEntryItem
		{ get; set; }

		/// <summary>
		/// SelectedNewEntryNode has no DefaultValue because its default depends on
		/// ApplicationManager.IsVault, which an attribute constant cannot express.
		/// ShouldSerializeSelectedNewEntryNode makes that decision at save time instead.
		/// </summary>
		public ItemTypeEnum SelectedNewEntryNode
		{ get; set; }

		[DefaultValue(WebBrowserApplication.INTERNAL)]
		public WebBrowserApplication ServerRemoteManagementWebBrowserApplication
		{ get; set; }

		[DefaultValue(false)]
		public bool ServerRemoteManagementWebBrowserEmbedded
		{ get; set; }

		[DefaultValue(1000)]
		public int ServicesSearchTimeout
		{ get; set; }

		[DefaultValue(false)]
		public bool SessionPanelRightAligned
		{ get; set; }

		/// <summary>
		/// The getter returns a fresh copy on each read. That is what FindSessionTool iterates, so
		/// each lookup allocates one array.
		/// </summary>
		public OptionSessionTool[] SessionTools
		{
			get
			{
				return sessionTools.ToArray();
			}

			set
			{
				sessionTools.Clear();

				if (! ArrayUtils.IsNullOrEmpty(value))
				{
					sessionTools.AddRange(value);
				}
			}
		}

		[DefaultValue(ShortcutOverlayMode.OFF)]
		public ShortcutOverlayMode ShortcutOverlayMode
		{ get; set; }

		/// <summary>
		/// Read-only, so XmlSerializer doesn't write it. It is true only when DebugLevel equals 10
		/// exactly; for example, 11 gives false even though IsDebugLevel may still report some
		/// levels for 11.
		/// </summary>
		public bool ShowCommandLineParams
		{
			get { return (DebugLevel == 10); }
		}

		[DefaultValue(true)]
		public bool ShowCredentialInTrayIcon
		{ get; set; }

		[DefaultValue(false)]
		public bool ShowCredentialSubConnections
		{ get; set; }

		[DefaultValue(true)]
		public bool ShowDashboardSectionPane
		{ get; set; }

		[DefaultValue(true)]
		public bool ShowFavoriteInConnectionList
		{ get; set; }

		[DefaultValue(true)]
		public bool ShowFilterDialogOnDoubleClick
		{ get; set; }

		[DefaultValue(true)]
		public bool ShowFooterSectionPane
		{ get; set; }

		[DefaultValue(false)]
		public bool ShowGroupDetails
		{ get; set; }

		[DefaultValue(false)]
		public bool ShowGroupInTabTitle
		{ get; set; }

		[DefaultValue(true)]
		public bool ShowGroupSubConnections
		{ get; set; }

		[DefaultValue(true)]
		public bool ShowHeaderSectionPane
		{ get; set; }

		[DefaultValue(true)]
		public bool ShowImageInTabPage
		{ get; set; }

		[DefaultValue(false)]
		public bool ShowLiveSession
		{ get; set; }

		[DefaultValue(false)]
		public bool ShowOnlyFavoriteInTrayIcon
		{ get; set; }

		[DefaultValue(false)]
		public bool ShowRootLines
		{ get; set; }

		[DefaultValue(true)]
		public bool ShowSessionSectionPane
		{ get; set; }

		[DefaultValue(true)]
		public bool ShowSplashscreen
		{ get; set; }

		[DefaultValue(true)]
		public bool ShowTabbedGroupSectionBar
		{ get; set; }

		[DefaultValue(true)]
		public bool ShowTabbedGroupSectionPane
		{ get; set; }

		[DefaultValue(true)]
		public bool ShowTabbedSectionPane
		{ get; set; }

		[DefaultValue(true)]
		public bool ShowTabsOnUndockedWindows
		{ get; set; }

		[DefaultValue(false)]
		public bool ShowTabTitleGroupInApplicationBar
		{ get; set; }

		[DefaultValue(true)]
		public bool ShowTabTitleInApplicationBar
		{ get; set; }

		[DefaultValue(true)]
		public bool ShowTopSectionPane
		{ get; set; }

		[DefaultValue(false)]
		public bool ShowTreeViewGroupLast
		{ get; set; }

		//Skype
		[DefaultValue("")]
		public string SkypeInstallationPath
		{ get; set; }

		[DefaultValue("")]
		public string SNMPInstallationPath
		{ get; set; }

		[DefaultValue("")]
		public string SonicVPNClientInstallationPath
		{ get; set; }

		[DefaultValue(0)]
		public int SplitterDistance
		{ get; set; }

		// Registration Info
		// Need for backward campatibility
		[DefaultValue("")]
		public string StandardRegistrationDate
		{ get; set; }

		[DefaultValue("")]
		public string StandardRegistrationEmail
		{ get; set; }

		[DefaultValue("")]
		public string StandardRegistrationTag
		{ get; set; }

		// Startup Options
		[DefaultValue(false)]
		public bool StartMinimized
		{
			// Derived entirely from StartupFormState; no separate value is stored.
			get
			{
				return StartupFormState == StartupFormState.MINIMIZED;
			}

			// Only true takes effect. For example, with StartupFormState already MINIMIZED,
			// assigning false leaves it MINIMIZED, and StartMinimized still reads true.
			set
			{
				if (value)
				{
					StartupFormState = StartupFormState.MINIMIZED;
				}
			}
		}

		[DefaultValue(0)]
		public int StartupDelay
		{ get; set; }

		[DefaultValue(StartupFormState.NORMAL)]
		public StartupFormState StartupFormState
		{ get; set; }

		[DefaultValue(10)]
		public int SynchronizerAutomaticRefreshTimer
		{ get; set; }

		[DefaultValue(true)]
		public bool SynchronizerEnableExecution
		{ get; set; }

		[DefaultValue(false)]
		public bool SynchronizerForceAutomaticRefresh
		{ get; set; }

		[DefaultValue(UIElementVisibility.VISIBLE)]
		public UIElementVisibility TaskbarVisibility
		{ get; set; }

		//TeamViewer
		[DefaultValue("")]
		public string TeamViewerInstallationPath
		{ get; set; }

		[DefaultValue(true)]
		public bool TeamViewerIsIDAutoFormated
		{ get; set; }
		
		/// <summary>
		/// A plain-text view over its Safe companion below, which is the value actually written. It
		/// uses the same internal key and the same empty-string handling as RDMOPassword.
		/// </summary>
		[XmlIgnore]
		public string TeamViewerManagerDatabaseInfo
		{
			get
			{
				if (string.IsNullOrEmpty(TeamViewerManagerSafeDatabaseInfo))
				{
					return string.Empty;
				}
				else
				{
					return EncryptionManager.DecryptBasic(TeamViewerManagerSafeDatabaseInfo, GetInternalPassword());
				}
			}

			set
			{
				if (string.IsNullOrEmpty(value))
				{
					TeamViewerManagerSafeDatabaseInfo = string.Empty;
				}
				else
				{
					TeamViewerManagerSafeDatabaseInfo = (EncryptionManager.EncryptBasic(value, GetInternalPassword()));
				}
			}
		}

		[DefaultValue(TeamViewerManagerDatabaseType.MYSQL)]
		public TeamViewerManagerDatabaseType TeamViewerManagerDatabaseType
		{ get; set; }

		[DefaultValue(false)]
		public bool TeamViewerManagerIgnoreExistingSession
		{ get; set; }

		/// <summary>
		/// The encrypted companion of the property above. An empty string means no value.
		/// </summary>
		[DefaultValue("")]
		public string TeamViewerManagerSafeDatabaseInfo
		{ get; set; }

		/// <summary>
		/// The getter returns a snapshot of Templates. The setter clears the live list and adds the
		/// incoming connections to it.
		/// </summary>
		public Connection[] TemplateArray
		{
			get
			{
				return Templates.ToArray();
			}

			set
			{
				templates.Clear();
				templates.AddRange(value);
			}
		}

		/// <summary>
		/// The live list behind TemplateArray. ShouldSerializeTemplateArray omits it when it is
		/// empty.
		/// </summary>
		[XmlIgnore]
		public SortableBindingList<Connection> Templates
		{
			get
			{
				return templates;
			}
		}

		//Terminal
		public TerminalOption Terminal
		{ get; set; }

		[DefaultValue(13)]
		public int TerminalFontSize
		{ get; set; }

		//Tight VNC
		[DefaultValue("")]
		public string TightVNCInstallationPath
		{ get; set; }

		[DefaultValue(false)]
		public bool TodoGlobalAutoRefreshChecked
		{ get; set; }

		[DefaultValue(2)]
		public int TodoRefreshDelay
		{ get; set; }

		[DefaultValue(false)]
		public bool TrayiconIncludeAdhocRDP
		{ get; set; }

		[DefaultValue(true)]
		public bool TrayiconIncludeDataSources
		{ get; set; }

		[DefaultValue(true)]
		public bool TrayiconIncludeExternalTools
		{ get; set; }

		[DefaultValue(true)]
		public bool TrayiconIncludeFilter
		{ get; set; }

		[DefaultValue(true)]
		public bool TrayiconIncludeMaximize
		{ get; set; }

		[DefaultValue(true)]
		public bool TrayiconIncludeMRU
		{ get; set; }

		[DefaultValue(true)]
		public bool TrayiconIncludeOpenedSessions
		{ get; set; }

		[DefaultValue(true)]
		public bool TrayiconIncludeQuickConnect
		{ get; set; }

		[DefaultValue(true)]
		public bool TrayiconIncludeRestore
		{ get; set; }

		[DefaultValue(true)]
		public bool TrayiconIncludeSessions
		{ get; set; }

		[DefaultValue(UIElementVisibility.VISIBLE)]
		public UIElementVisibility TrayiconVisibility
		{ get; set; }

		/// <summary>
		/// The getter returns a copy of treeColumns. The setter clears the list and then adds the
		/// elements of value when it isn't null.
		/// </summary>
		public TreeListColumnInfo[] TreeColumnsArray
		{
			get
			{
				return treeColumns.ToArray();
			}

			set
			{
				treeColumns.Clear();

				if (value == null)
				{
					return;
				}

				treeColumns.AddRange(value);
			}
		}

		/// <summary>
		/// The same treeColumns list that TreeColumnsArray copies from, returned directly.
		/// </summary>
		[XmlIgnore]
		public List<TreeListColumnInfo> TreeListColumns
		{
			get
			{
				return treeColumns;
			}
		}

		[DefaultValue(true)]
		public bool TreeViewFullRowSelect
		{ get; set; }

		[DefaultValue(false)]
		public bool TreeViewHideExpiredEntries
		{ get; set; }

		[DefaultValue(false)]
		public bool TreeViewHideExpiredGroups
		{ get; set; }

		[DefaultValue(20)]
		public int TreeViewItemHeight
		{ get; set; }

		[DefaultValue(0)]
		public int TreeViewItemIndent
		{ get; set; }

		[DefaultValue("")]
		public string TrueKeyDeviceID
		{ get; set; }

		[DefaultValue("")]
		public string TrueKeyDeviceToken
		{ get; set; }

		//TSX Client
		[DefaultValue("")]
		public string TSXClientInstallationPath
		{ get; set; }

		//UltraVNC
		[DefaultValue("")]
		public string UltraVNCInstallationPath
		{ get; set; }

		[DefaultValue("http://vendor.example/products.htm")]
		public string UpdateRepositoryUri
		{ get; set; }

		[DefaultValue(false)]
		public bool UseBasicUI
		{ get; set; }

		[DefaultValue(true)]
		public bool UseBoldFontInTreeView
		{ get; set; }

		[DefaultValue(false)]
		public bool UseClassicDashboardOverview
		{ get; set; }

		[DefaultValue(true)]
		public bool UseConnectionLoaderManager
		{ get; set; }

		[DefaultValue(false)]
		public bool UseCurrentDirectoryForOffline
		{ get; set; }

		[DefaultValue(true)]
		public bool UseDefaultRegistration
		{ get; set; }

		[DefaultValue(false)]
		public bool UseDefaultSort
		{ get; set; }

		[DefaultValue(false)]
		public bool UseLegacyActiveDirectoryComputerLister
		{ get; set; }

		[DefaultValue(true)]
		public bool UseModernStyle
		{ get; set; }

		//PUTTY2007
		[DefaultValue(false)]
		public bool UseOldPuttyIntegration
		{ get; set; }

		[DefaultValue(false)]
		public bool UseOldWebBrowserEngine
		{ get; set; }

		[DefaultValue(false)]
		public bool UseOpenGL
		{ get; set; }

		//Putty
		[DefaultValue(false)]
		public bool UsePuttySendKey
		{ get; set; }

		[DefaultValue(true)]
		public bool UseRDPGatewayGenericCredential
		{ get; set; }

		[DefaultValue(true)]
		public bool UseRDPGenericCredential
		{ get; set; }

		[DefaultValue(false)]
		public bool UseSecretServerLegacyInterface
		{ get; set; }

		[DefaultValue(true)]
		public bool UseSQLConnection
		{ get; set; }

		[DefaultValue(true)]
		public bool UseTempFolder
		{ get; set; }

		/// <summary>
		/// The getter returns a copy. Assigning null empties the variables list, and
		/// ShouldSerializeVariablesArray then leaves the element out of the file.
		/// </summary>
		public OptionVariable[] VariablesArray
		{
			get
			{
				return this.variables.ToArray();
			}

			set
			{
				this.variables.Clear();

				if (value == null)
				{
					return;
				}

				this.variables.AddRange(value);
			}
		}

		[DefaultValue("")]
		public string VirtualBoxInstallationPath
		{ get; set; }

		[DefaultValue(240)]
		public int VirtualMachineThumbnailHeight
		{ get; set; }

		[DefaultValue(320)]
		public int VirtualMachineThumbnailWidth
		{ get; set; }

		[DefaultValue("")]
		public string VirtualPCInstallationPath
		{ get; set; }

		[DefaultValue("")]
		public string VMRCInstallationPath
		{ get; set; }

		[DefaultValue("")]
		public string VMwareInfrastructureInstallationPath
		{ get; set; }

		[DefaultValue("")]
		public string VMwarePlayerInstallationPath
		{ get; set; }

		[DefaultValue("")]
		public string VMwareWorkstationInstallationPath
		{ get; set; }

		[DefaultValue("")]
		public string VNCInstallationPath
		{ get; set; }

		[DefaultValue("")]
		public string VNCPlusInstallationPath
		{ get; set; }

		[DefaultValue(5)]
		public int VPNExistingSessionWaitTime
		{ get; set; }

		[DefaultValue(0)]
		public int VPNOpenedDelay
		{ get; set; }

		[DefaultValue(WaitProgressMode.Normal)]
		public WaitProgressMode WaitProgressMode
		{ get; set; }

		[DefaultValue(true)]
		public bool WakeOnLanAutoCloseMessage
		{ get; set; }

		[DefaultValue(10)]
		public int WakeOnLanAutoCloseMessageSeconds
		{ get; set; }

		[DefaultValue("")]
		public string WakeOnLANBroadcastIPAddress
		{ get; set; }

		[DefaultValue(7)]
		public int WakeOnLanPort
		{ get; set; }

		[DefaultValue(false)]
		public bool WebBrowserScriptErrorsSuppressed
		{ get; set; }

		//Windows Virtual PC
		[DefaultValue("")]
		public string WindowsVirtualPCInstallationPath
		{ get; set; }

		//WinSCP
		[DefaultValue("")]
		public string WinSCPInstallationPath
		{ get; set; }

		//Citrix XenServer
		[DefaultValue("")]
		public string XenCenterInstallationPath
		{ get; set; }

		[DefaultValue("")]
		public string XLaunchInstallationPath
		{ get; set; }

		/// <summary>
		/// Linear search that returns the first entry whose AddOnId matches, or null. When several
		/// entries share an id, later ones are never found.
		/// </summary>
		public OptionGlobalAddOnSettings FindGlobalAddOnSettings(Guid addOnId)
		{
			foreach (OptionGlobalAddOnSettings settings in this.addOnGlobalSettings)
			{
				if (settings.AddOnId == addOnId)
				{
					return settings;
				}
			}

			return null;
		}

		/// <summary>
		/// Iterates a fresh copy from SessionTools and compares with string ==, which is ordinal
		/// and case-sensitive. A null id matches a tool whose ID is null.
		/// </summary>
		public OptionSessionTool FindSessionTool(string id)
		{
			foreach (OptionSessionTool tool in SessionTools)
			{
				if (tool.ID == id)
				{
					return tool;
				}
			}

			return null;
		}

		/// <summary>
		/// Returns null both when no entry exists and when the stored Data is itself null, so
		/// callers cannot tell those two cases apart.
		/// </summary>
		public string GetGlobalAddOnSettings(Guid addOnId)
		{
			OptionGlobalAddOnSettings settings = this.FindGlobalAddOnSettings(addOnId);

			if (settings != null)
			{
				return settings.Data;
			}
			return null;
		}

		/// <summary>
		/// Delegates entirely to BusinessHelper.GetProperty, with this object as the root.
		/// </summary>
		public object GetProperty(string containerName, string propertyName)
		{
			return BusinessHelper.GetProperty(this, containerName, propertyName);
		}

		/// <summary>
		/// Treats DebugLevel as a bit mask and returns true only when every bit of level is set.
		/// </summary>
		public bool IsDebugLevel(DebugLevel level)
		{
			// A DebugLevel equal to NONE answers false for every level before any mask test runs.
			if (DebugLevel == (int)RemoteDesktopManager.DebugLevel.NONE)
			{
				return false;
			}

			try
			{
				// For example, a DebugLevel of 5 (binary 101) and a level worth 4 give 5 & 4 = 4,
				// so the result is true. A level worth 2 gives 5 & 2 = 0, so the result is false.
				return ((DebugLevel & (int)level) == (int)level);
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Uses List.IndexOf with ordinal, case-sensitive string equality. For example, "RDP" does
		/// not match a stored "rdp".
		/// </summary>
		public bool IsExludedType(string id)
		{
			return (excludedTypes.IndexOf(id) > -1);
		}
		/// <summary>
		/// True when SafeApplicationPasswordInfo decrypts to non-null with the internal key. The
		/// constructor sets it up so that this check passes until another value is loaded or set.
		/// </summary>
		public bool IsSecureWithEncryption()
		{
			return IsApplicationPasswordInfoValid(GetInternalPassword());
		}

		/// <summary>
		/// Negates the same check run with an empty key, so it returns true whenever decrypting
		/// with that key yields null.
		/// </summary>
		public bool IsSecureWithoutPassword()
		{
			return !IsApplicationPasswordInfoValid(string.Empty);
		}
		/// <summary>
		/// Keeps the element out of the XML when the list is null or has no certificates.
		/// </summary>
		public bool ShouldSerializeInstalledCertificates()
		{
			return (InstalledCertificates != null && InstalledCertificates.Count > 0);
		}

		/// <summary>
		/// Same mask test as IsDebugLevel, applied to ProfilerLevel. The constructor's value of 1
		/// matches only levels whose value is 1 or 0.
		/// </summary>
		public bool IsProfilerLevel(ProfilerLevel level)
		{
			if (ProfilerLevel == (int)RemoteDesktopManager.ProfilerLevel.NONE)
			{
				return false;
			}
			try
			{
				return (ProfilerLevel & (int)level) == (int)level;
			}
			catch
			{
				return false;
			}
		}
		/// <summary>
		/// Removes every custom and overridden path and blanks each named installation path
		/// property. Settings unrelated to installation paths are left as they are.
		/// </summary>
		public void ResetInstallationPaths()
		{
			// Cleared through the XmlIgnore lists, so the array twins read empty afterwards and
			// their ShouldSerialize methods leave them out of the next save.
			CustomInstallationPathList.Clear();
			ExecutableOverrideList.Clear();

			AutoHotKeyInstallationPath = string.Empty;
			AutoIt3InstallationPath = string.Empty;
			CiscoVPNClientInstallationPath = string.Empty;
			CitrixInstallationPath = string.Empty;
			DamewareInstallationPath = string.Empty;
			FilezillaInstallationPath = string.Empty;
			FirefoxInstallationPath = string.Empty;
			GoogleChromeInstallationPath = string.Empty;
			HpRGSInstallationPath = string.Empty;
			HyperVInstallationPath = string.Empty;
			KeePassInstallationPath = string.Empty;
			PCAnywhereInstallationPath = string.Empty;
			PCAnywherePath = string.Empty;
			PSExecInstallationPath = string.Empty;
			PasswordVaultManagerInstallationPath = string.Empty;
			PowerShellInstallationPath = string.Empty;
			PuttyInstallationPath = string.Empty;
			RDClientInstallationPath = string.Empty;
			RadminInstallationPath = string.Empty;
			RemoteAssistanceInstallationPath = string.Empty;
			SNMPInstallationPath = string.Empty;
			SafariInstallationPath = string.Empty;
			SkypeInstallationPath = string.Empty;
			SonicVPNClientInstallationPath = string.Empty;
			TSXClientInstallationPath = string.Empty;
			TeamViewerInstallationPath = string.Empty;
			TightVNCInstallationPath = string.Empty;
			UltraVNCInstallationPath = string.Empty;
			VMRCInstallationPath = string.Empty;
			VMwareInfrastructureInstallationPath = string.Empty;
			VMwarePlayerInstallationPath = string.Empty;
			VMwareWorkstationInstallationPath = string.Empty;
			VNCInstallationPath = string.Empty;
			VNCPlusInstallationPath = string.Empty;
			VirtualBoxInstallationPath = string.Empty;
			VirtualPCInstallationPath = string.Empty;
			WinSCPInstallationPath = string.Empty;
			WindowsVirtualPCInstallationPath = string.Empty;
			XLaunchInstallationPath = string.Empty;
			XenCenterInstallationPath = string.Empty;
		}

		/// <summary>
		/// Adds a new entry when the id is unknown and otherwise overwrites Data in place. The
		/// result is true in both cases.
		/// </summary>
		public bool SaveGlobalAddOnSettings(Guid addOnId, string data)
		{
			OptionGlobalAddOnSettings settings = this.FindGlobalAddOnSettings(addOnId);

			if (settings == null)
			{
				settings = new OptionGlobalAddOnSettings(addOnId, data);
				addOnGlobalSettings.Add(settings);
				return true;
			}

			// Updates the object that is already stored, so any reference earlier returned by
			// FindGlobalAddOnSettings sees the new Data.
			settings.Data = data;
			return true;
		}

		/// <summary>
		/// Sets the value of the member property specified by path.
		/// Returns TRUE if the property was consumed.
		/// Path must be a valid hierarchical reference to an object property.
		/// </summary>
		/// <param name="path"></param>
		/// <param name="propertyName"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		public bool SetProperty(string path, string propertyName, object value)
		{
			// Delegates entirely to BusinessHelper.SetProperty, with this object as the root.
			return BusinessHelper.SetProperty(this, path, propertyName, value);
		}
		/// <summary>
		/// XmlSerializer calls a ShouldSerializeX method before writing X and skips X when it
		/// returns false. Here an empty add-on settings array is left out of the file.
		/// </summary>
		public bool ShouldSerializeAddOnGlobalSettings()
		{
			// Builds a temporary array copy just to test it, so each save allocates once for this
			// check.
			return !ArrayUtils.IsNullOrEmpty(AddOnGlobalSettings);
		}
		public bool ShouldSerializeCustomInstallationPathArray()
		{
			return !ArrayUtils.IsNullOrEmpty(CustomInstallationPathArray);
		}

		// Serialization Helper: For backward campatibility
		public bool ShouldSerializeDataSources()
		{
			// Always false, so the DataSources array is never written. Data sources survive a save
			// only through EncryptedDataSources.
			return false;
		}

		public bool ShouldSerializeDeleteOnStartUp()
		{
			// Reads the live list. An empty list is left out, and on load the constructor's empty
			// list remains.
			return DeleteOnStartUp.Count > 0;
		}
		public bool ShouldSerializeExcludedTypes()
		{
			return !ArrayUtils.IsNullOrEmpty(ExcludedTypes);
		}
		public bool ShouldSerializeExecutableOverrideArray()
		{
			return !ArrayUtils.IsNullOrEmpty(ExecutableOverrideArray);
		}
		public bool ShouldSerializeFilterArray()
		{
			// Tests the filtered FilterArray, so a list containing only blank entries counts as
			// empty and is not written.
			return !ArrayUtils.IsNullOrEmpty(FilterArray);
		}

		public bool ShouldSerializeInventory()
		{
			// Dereferences Inventory, so the property must stay non-null whenever the object is
			// saved.
			return !Inventory.isEmpty();
		}
		public bool ShouldSerializeLogMessageFiltersArray()
		{
			return !ArrayUtils.IsNullOrEmpty(LogMessageFiltersArray);
		}
		public bool ShouldSerializePasswordConfigurationTemplates()
		{
			// Reads Count on the current list, so a null assigned through the setter throws here
			// during saving.
			return PasswordConfigurationTemplates.Count > 0;
		}
		public bool ShouldSerializeQuickConnectArray()
		{
			return !ArrayUtils.IsNullOrEmpty(QuickConnectArray);
		}
		public bool ShouldSerializeSavedLogFilterArray()
		{
			return !ArrayUtils.IsNullOrEmpty(SavedLogFilterArray);
		}

		public bool ShouldSerializeSelectedNewEntryNode()
		{
			// Repeats the constructor's mode-dependent default. For example, in vault mode
			// PASSWORD is omitted and RDP is written, and otherwise the reverse.
			if (ApplicationManager.IsVault)
			{
				return !(this.SelectedNewEntryNode == ItemTypeEnum.PASSWORD);
			}
			else
			{
				return !(this.SelectedNewEntryNode == ItemTypeEnum.RDP);
			}
		}

		public bool ShouldSerializeTemplateArray()
		{
			return !ArrayUtils.IsNullOrEmpty(TemplateArray);
		}

		public bool ShouldSerializeTerminal()
		{
			// Dereferences Terminal, so the property must stay non-null whenever the object is
			// saved.
			return !Terminal.IsEmpty();
		}
		public bool ShouldSerializeVariablesArray()
		{
			return !ArrayUtils.IsNullOrEmpty(VariablesArray);
		}

		//helper
		private static string GetInternalPassword()
		{
			// The single key used for every encrypted field of Option, for EncryptedDataSources
			// and for SafeApplicationPasswordInfo. Values saved under one key will not decrypt
			// with a different one.
			return "<INTERNAL_PASSWORD>";
		}

		#region Encryption for application

		/// <summary>
		/// Holds the encrypted marker written by SetApplicationPasswordInfo.
		/// IsApplicationPasswordInfoValid tests candidate keys against it.
		/// </summary>
		[DefaultValue("")]
		public string SafeApplicationPasswordInfo { get; set; }
		/// <summary>
		/// Matches the value OnConstructor assigns, so it is only written when changed.
		/// </summary>
		[DefaultValue(60000)]
		public int ApplicationLockTimerMs { get; set; }
		[DefaultValue(true)] 
		public bool ProtectDataFromScreenCapture { get; set; }
		[DefaultValue(false)]
		public bool HideRepositorySelector { get; set; }
		[DefaultValue(false)]
		public bool UseFingerprint { get; set; }
		/// <summary>
		/// Has no DefaultValue attribute, so Guid.Empty from OnConstructor is still written on
		/// every save.
		/// </summary>
		public Guid LastDataSourceGuid { get; set; }

		//helper
		public void SetApplicationPasswordInfo(string key)
		{
			// Encrypts a fixed marker text under key. Nothing else is stored, so the key itself is
			// not kept here.
			SafeApplicationPasswordInfo = EncryptionManager.EncryptBasic("RDM", key);
		}

		public bool IsApplicationPasswordInfoValid(string key)
		{
			// Checks only that decryption returns non-null; it does not compare the result with
			// the marker text.
			return EncryptionManager.DecryptBasic(SafeApplicationPasswordInfo, key) != null;
		}

		#endregion
		
		[DefaultValue(false)]
		public bool OverrideLanguage { get; set; }

		[DefaultValue(true)]
		public bool ConfirmBeforeCancellingChanges { get; set; }

		[DefaultValue(false)]
		public bool SessionInvertBluetoothMouseButtons { get; set; }

		[DefaultValue(SessionPointerSizeMode.Small)]
		public SessionPointerSizeMode SessionPointerSizeMode { get; set; }

		[DefaultValue(false)]
		public bool SessionShowAndroidStatusBar { get; set; }

		[DefaultValue(SessionTabBarDisplayMode.ShowAll)]
		public SessionTabBarDisplayMode SessionTabBarDisplayMode { get; set; }
		[DefaultValue(true)]
		public bool SessionEnableFullScreenGesture { get; set; }
		[DefaultValue(EntryTouchAction.DoubleClick)]
		public EntryTouchAction EntryTouchAction { get; set; }
		/// <summary>
		/// Starts as an empty list from OnConstructor. Without a ShouldSerialize method, the
		/// collection is written on every save.
		/// </summary>
		public List<string> HelpMessageTagsSeen { get; set; }
		[DefaultValue(false)]
		public bool OpenWebSessionsInExternalBrowserWhenDisplayModeIsExternal { get; set; }
		/// <summary>
		/// Starts empty from OnConstructor. ShouldSerializeInstalledCertificates omits it while it
		/// is null or empty.
		/// </summary>
		public List<global::Services.Android.CertificateItem> InstalledCertificates { get; set; }
		[DefaultValue(0)]
		public int MasterPasswordFailedAttemptsCount { get; set; }
		/// <summary>
		/// Nullable, with a default of null, so no element is written until a value is set.
		/// </summary>
		[DefaultValue(null)]
		public DateTime? MasterPasswordLockedUntil { get; set; }
		[DefaultValue(false)]
		public bool TerminalUseLargeToolbar { get; set; }

		[DefaultValue(false)]
		public bool RDPScreenSizeOverrideEnabled { get; set; }
		[DefaultValue(ScreenSize.SIZE_800_600)]
		public ScreenSize RDPScreenSizeOverride { get; set; }
		[DefaultValue(0)]
		public int RDPScreenSizeOverrideCustomWidth { get; set; }
		[DefaultValue(0)]
		public int RDPScreenSizeOverrideCustomHeight { get; set; }

		/// <summary>
		/// Read-only, so it is not serialized. CUSTOM returns the stored custom height; any other
		/// size indexes Consts.RDP_SCREEN_HEIGHT by the enum's integer value.
		/// </summary>
		public int RDPScreenSizeOverrideRdpScreenHeight
		{
			get
			{
				if (RDPScreenSizeOverride == ScreenSize.CUSTOM)
				{
					// For example, with CUSTOM selected and a custom height of 900, the result is
					// 900. With the constructor's defaults, CUSTOM gives 0.
					return RDPScreenSizeOverrideCustomHeight;
				}
				// The enum's integer value must be a valid index into the table, otherwise the
				// lookup throws IndexOutOfRangeException.
				return Consts.RDP_SCREEN_HEIGHT[(int)RDPScreenSizeOverride];
			}
		}

		/// <summary>
		/// Mirrors the height property: CUSTOM returns the custom width, and other sizes index
		/// Consts.RDP_SCREEN_WIDTH by the enum value.
		/// </summary>
		public int RDPScreenSizeOverrideRdpScreenWidth
		{
			get
			{
				if (RDPScreenSizeOverride == ScreenSize.CUSTOM)
				{
					return RDPScreenSizeOverrideCustomWidth;
				}
				return Consts.RDP_SCREEN_WIDTH[(int)RDPScreenSizeOverride];
			}
		}

		[DefaultValue(false)]
		public bool DefaultBrowserEmbedded { get; set; }

		/// <summary>
		/// A named path pair stored in both installation path lists. CustomInstallationPathArray
		/// drops entries whose Path is empty; ExecutableOverrideArray keeps them.
		/// </summary>
		[Serializable]
		public class CustomInstallationPath
		{
			public CustomInstallationPath()
			{
			}
			public string Name
			{ get; set; }

			public string Path
			{ get; set; }
		}

		/// <summary>
		/// Proxy settings nested inside Option. The password is kept encrypted in SafePassword,
		/// under a key separate from Option's.
		/// </summary>
		[Serializable]
		public class ProxySettings
		{
			/// <summary>
			/// Mirrors the DefaultValue attributes below, so a freshly created proxy writes no
			/// elements that carry those attributes.
			/// </summary>
			public ProxySettings()
			{
				ProxySettingType = ProxySettingType.IE_PROXY;
				Address = string.Empty;
				Port = 0;
				BypassOnLocal = true;
				BypassList = string.Empty;
				Domain = string.Empty;
				UserName = string.Empty;
				SafePassword = string.Empty;
			}
			[DefaultValue("")]
			public string Address
			{ get; set; }

			[DefaultValue("")]
			public string BypassList
			{ get; set; }

			[DefaultValue(true)]
			public bool BypassOnLocal
			{ get; set; }

			[DefaultValue("")]
			public string Domain
			{ get; set; }

			/// <summary>
			/// A plain-text view over SafePassword that XmlSerializer never writes. The encrypted
			/// SafePassword is what gets saved.
			/// </summary>
			[XmlIgnore]
			public string Password
			{
				get
				{
					if (string.IsNullOrEmpty(SafePassword))
					{
						return string.Empty;
					}
					else
					{
						return (EncryptionManager.DecryptBasic(SafePassword, GetPasswordKey()));
					}
				}

				set
				{
					if (string.IsNullOrEmpty(value))
					{
						SafePassword = string.Empty;
					}
					else
					{
						// Encrypts with GetPasswordKey rather than Option's internal key, so a
						// SafePassword value cannot be moved between the two kinds of field.
						SafePassword = (EncryptionManager.EncryptBasic(value, GetPasswordKey()));
					}
				}
			}

			[DefaultValue(0)]
			public int Port
			{ get; set; }

			[DefaultValue(ProxySettingType.IE_PROXY)]
			public ProxySettingType ProxySettingType
			{ get; set; }

			/// <summary>
			/// The encrypted form written to XML. An empty string means no proxy password.
			/// </summary>
			[DefaultValue("")]
			public string SafePassword
			{ get; set; }

			[DefaultValue("")]
			public string UserName
			{ get; set; }

			[DefaultValue(false)]
			public bool UseSpecificCredential
			{ get; set; }

			/// <summary>
			/// The key used only for ProxySettings passwords. Changing it leaves previously saved
			/// SafePassword values unreadable under the new key.
			/// </summary>
			private static string GetPasswordKey()
			{
				return "<PROXY_PASSWORD_KEY>";
			}
		}
	}
}
