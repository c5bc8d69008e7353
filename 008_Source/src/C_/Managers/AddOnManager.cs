/*
 * Keeps a static registry of add-ons, routes each add-on to the manager for its kind, reports
 * which add-ons saved connections need, and supplies the host-services object that add-ons call
 * back into. Load first installs an AddOnServiceProvider, then registers the built-in add-ons;
 * every Register overload runs registerInternal, which rejects null or duplicate (ID, type) pairs
 * and records an AddOnDescriptor, before handing the add-on to its kind's manager. The shared
 * state is addOnDescriptorList, which only grows, and the addOnInfos catalog, which is read lazily
 * from an embedded XML manifest and filtered by application tag. Encrypt and Decrypt here and in
 * the provider build their key the same way, so a value encrypted through one decrypts through the
 * other.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Services.Managers.SystemManager;
using Daldevel.Utils;
using RemoteDesktopManager.AddOn;
using SystemExtension = Daldevel.Utils.SystemExtension;
using System.IO;
using ConnectionKind = Daldevel.RemoteDesktopManager.ConnectionType;
using DataEntryConnectionKind = Daldevel.RemoteDesktopManager.DataEntryConnectionType;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class AddOnManager
    {
        /// <summary>
        /// Record of one registered add-on, set only by its constructor. Duplicate detection
        /// matches on AddOnID together with AddOnType, so one ID may be registered once per type.
        /// </summary>
        public class AddOnDescriptor
        {
            /// <summary>
            /// fileName is null for built-in add-ons, because RegisterIntegrated passes null;
            /// version is the file version read from that same name by registerInternal.
            /// </summary>
            public AddOnDescriptor(string fileName, string name, string version, Core.Graphics.IImage image, Guid addOnID, AddOnType addOnType)
            {
                this.FileName = fileName;
                this.Name = name;
                this.Version = version;
                this.Image = image;
                this.AddOnID = addOnID;
                this.AddOnType = addOnType;
            }

            public Guid AddOnID { get; private set; }

            public AddOnType AddOnType { get; private set; }

            public string FileName { get; private set; }

            public Core.Graphics.IImage Image { get; private set; }

            public string Name { get; private set; }

            public string Version { get; private set; }

            /// <summary>
            /// Example: Name "Text" and FileName "C:\AddOns\Text.dll" give "Text (Text.dll)". A
            /// null FileName makes Path.GetFileName return null, which concatenates as an empty
            /// string, giving "Text ()".
            /// </summary>
            public override string ToString()
            {
                return this.Name + " (" + Path.GetFileName(this.FileName) + ")";
            }
        }

        /// <summary>
        /// Catalog cache, null until the first read of AddOnInfos and never reset here. An empty
        /// array also counts as loaded, so a manifest that fails to parse is not read again.
        /// </summary>
        private static AddOnInfo[] addOnInfos;
        /// <summary>
        /// Every successful registerInternal appends here and nothing here removes entries;
        /// internalManifestExists scans it to reject duplicates.
        /// </summary>
        private static readonly List<AddOnDescriptor> addOnDescriptorList = new List<AddOnDescriptor>();

        public static AddOnInfo[] AddOnInfos
        {
            get
            {
                if (addOnInfos == null)
                {
                    addOnInfos = GetAddOnInfos();
                }

                return addOnInfos;
            }
        }

        public static IRemoteDesktopManagerProxy Proxy
        {
            get { return null; }
        }

        /// <summary>
        /// Resolution order: null or empty input comes back unchanged. Next comes a connection type
        /// whose SubType equals the string exactly (case-sensitive). After that the string is
        /// parsed as a Guid and looked up in the catalog. Example: "abc" matches no SubType, the
        /// Guid constructor throws, and "abc" is returned. A valid GUID missing from the catalog
        /// yields null, not the input.
        /// </summary>
        public static string AddOnName(string addOnID)
        {
            if (string.IsNullOrEmpty(addOnID))
            {
                return addOnID;
            }

            string name = ConnectionTypesManager.Instance.Values.Where(descriptor => descriptor.SubType == addOnID).Select(descriptor => descriptor.Name).FirstOrDefault();

            if (!string.IsNullOrEmpty(name))
            {
                return name;
            }

            try
            {
                return AddOnName(new Guid(addOnID));
            }
            catch
            {
                return addOnID;
            }
        }

        /// <summary>
        /// First catalog entry with this ID wins; null when none matches.
        /// </summary>
        public static string AddOnName(Guid addOnID)
        {
            return AddOnInfos.Where(addOnInfo => addOnInfo.AddOnID == addOnID).Select(addOnInfo => addOnInfo.Name).FirstOrDefault();
        }

        /// <summary>
        /// The key is the fixed internalIV prefix followed by the addOnID text. The same spelling
        /// of the ID must reach both Encrypt and Decrypt, because "{id}" and "id" produce different
        /// keys.
        /// </summary>
        public static string Decrypt(string encryptedValue, string addOnID)
        {
            return EncryptionManager.DecryptBasic(encryptedValue, internalIV() + addOnID);
        }

        public static string Encrypt(string value, string addOnID)
        {
            return EncryptionManager.EncryptBasic(value, internalIV() + addOnID);
        }

        public static AddOnInfo GetAddOnInfo(Guid addOnID)
        {
            return AddOnInfos.FirstOrDefault(addOnInfo => addOnInfo.AddOnID == addOnID);
        }

        /// <summary>
        /// Matches LanguageID with case-sensitive string equality and returns null when nothing
        /// matches.
        /// </summary>
        public static AddOnInfo GetAddOnInfo(string languageID)
        {
            return AddOnInfos.FirstOrDefault(addOnInfo => addOnInfo.LanguageID == languageID);
        }

        /// <summary>
        /// Get connection addon not installed
        /// </summary>
        public static string[] GetMissingAddOnID(Connection connection)
        {
            // A null connection yields null rather than an empty array; GetMissingAddOns checks
            // for that null.
            if (connection == null)
            {
                return null;
            }

            var descriptor = ConnectionTypesManager.Instance.GetDescriptor(connection);

            // When no connection type is registered for this connection, a GUID-shaped
            // ConnectionSubType is itself reported as the missing add-on ID. Any other subtype
            // yields the empty array.
            if (descriptor == null)
            {
                if (StringUtils.IsGuid(connection.ConnectionSubType))
                {
                    return new string[] { connection.ConnectionSubType };
                }

                return ArrayUtils.Empty;
            }

            // A registered descriptor decides which of this connection's add-on IDs are missing.
            return descriptor.GetMissingAddOnID(connection);
        }


        /// <summary>
        /// Get the list of connection addons names not installed
        /// </summary>
        public static string[] GetMissingAddOns(IEnumerable<Connection> connectionList)
        {
            if (connectionList == null)
            {
                return ArrayUtils.Empty;
            }

            // Collects the add-on ID strings as the connections supply them; despite the summary,
            // these are IDs, not display names.
            var ret = new List<string>();

            foreach (Connection connection in connectionList)
            {
                var missingAddons = GetMissingAddOnID(connection);

                if (missingAddons != null)
                {
                    foreach (var addon in missingAddons)
                    {
                        if (!string.IsNullOrEmpty(addon))
                        {
                            // Duplicates are compared case-insensitively through ToUpper, so
                            // "a1b2…" and "A1B2…" count once and the first spelling seen is kept.
                            if (!ret.Exists(existing => existing.ToUpper() == addon.ToUpper()))
                            {
                                Guid addOnIDGuid;
                                // IDs that do not parse as a GUID are logged at debug level and
                                // skipped, not returned.
                                try
                                {
                                    addOnIDGuid = new Guid(addon);
                                }
                                catch (FormatException exception)
                                {
                                    LogManager.LogDebug(exception);
                                    continue;
                                }

                                var addOnInfo = GetAddOnInfo(addOnIDGuid);

                                // Only IDs found in the catalog are returned; a GUID the catalog
                                // does not know is dropped silently.
                                if (addOnInfo != null)
                                {
                                    ret.Add(addon);
                                }
                            }
                        }
                    }
                }
            }

            return ret.ToArray();
        }

        /// <summary>
        /// Decides whether a catalog entry applies to this application. Null or empty tags mean
        /// every application is supported.
        /// </summary>
        public static bool IsSupportedApplication(string tags)
        {
            if (string.IsNullOrEmpty(tags))
            {
                return true;
            }

            string[] splitted = tags.Split(',');

            if (ArrayUtils.IsNullOrEmpty(splitted))
            {
                return true;
            }

            // Example: tags "A, B" split into "A" and " B"; each is trimmed and upper-cased, so an
            // application tag of "b" matches the second.
            return splitted.Any(tag => tag.Trim().ToUpper() == ApplicationManager.Descriptor.ApplicationTag.ToUpper());
        }

        /// <summary>
        /// AddOnServices.Init runs before any built-in add-on is constructed or registered.
        /// Registration order matters for duplicates: a later add-on reusing an ID and type already
        /// taken is rejected with an error message.
        /// </summary>
        public static void Load()
        {
            AddOnServices.Init(new AddOnServiceProvider());
            // The compiler picks the RegisterIntegrated overload from each add-on's interface
            // type; built-ins are registered with a null file name and isAddOn false.
            RegisterIntegrated(new global::RemoteDesktopManager.AddOn.AzureStorageExplorerAddOn.AzureStorageExplorerAddOn());
            RegisterIntegrated(new global::RemoteDesktopManager.AddOn.AmmyyAdminAddOn.AmmyyAdminAddOn());
            RegisterIntegrated(new global::RemoteDesktopManager.AddOn.OfficeAddOn.OfficeAddOn());
            RegisterIntegrated(new global::RemoteDesktopManager.AddOn.PDFAddOn.PDFAddOn());
            RegisterIntegrated(new global::RemoteDesktopManager.AddOn.VisioAddOn.VisioAddOn());
            RegisterIntegrated(new global::RemoteDesktopManager.AddOn.SecureCRTAddOn.SecureCRTAddOn());
            RegisterIntegrated(new global::RemoteDesktopManager.AddOn.VmrcAddon.VMwareVmrcAddOn());
            RegisterIntegrated(new TextAddOn());
            RegisterIntegrated(new WindowsExplorerAddOn());
            RegisterIntegrated(new global::RemoteDesktopManager.AddOn.TheGreenBowVPNAddOn.TheGreenBowVPNAddOn());
        }

        /// <summary>
        /// The descriptor is recorded even when the add-on supports neither embedded nor external
        /// mode. Such an add-on is never added to ConnectionTypesManager, and it still blocks a
        /// later add-on with the same ID and type.
        /// </summary>
        public static void Register(string addOnFileName, ISessionAddOn sessionAddOn, bool isAddOn)
        {
            if (!registerInternal(sessionAddOn, addOnFileName, AddOnType.Session))
            {
                return;
            }

            if (!sessionAddOn.SupportEmbedded && !sessionAddOn.SupportExternal)
            {
                return;
            }
            
            ConnectionTypesManager.Instance.Add(sessionAddOn, isAddOn);
        }

        public static void Register(string addOnFileName, ISessionDataSourceAddOn sessionDataSourceAddOn, bool isAddOn)
        {
            if (!registerInternal(sessionDataSourceAddOn, addOnFileName, AddOnType.DataSource))
            {
                return;
            }

            DataSourceTypeManager.RegisterAddOn(sessionDataSourceAddOn, isAddOn);
        }

        public static void Register(string addOnFileName, IVPNAddOn vpnAddOn, bool isAddOn)
        {
            if (!registerInternal(vpnAddOn, addOnFileName, AddOnType.VPN))
            {
                return;
            }

            VPNManager.RegisterAddOn(vpnAddOn, isAddOn);
        }

        /// <summary>
        /// Unlike the other overloads, isAddOn is not forwarded; SessionToolManager receives only
        /// the add-on.
        /// </summary>
        public static void Register(string addOnFileName, ISessionToolAddOn sessionToolAddOn, bool isAddOn)
        {
            if (!registerInternal(sessionToolAddOn, addOnFileName, AddOnType.SessionTool))
            {
                return;
            }

            SessionToolManager.RegisterAddOn(sessionToolAddOn);
        }

        public static void Register(string addOnFileName, IApplicationToolAddOn applicationToolAddOn, bool isAddOn)
        {
            if (!registerInternal(applicationToolAddOn, addOnFileName, AddOnType.ApplicationTool))
            {
                return;
            }

            ApplicationToolManager.RegisterAddOn(applicationToolAddOn, isAddOn);
        }

        public static void Register(string addOnFileName, IDataEntryAddOn dataEntryAddOn, bool isAddOn)
        {
            if (!registerInternal(dataEntryAddOn, addOnFileName, AddOnType.DataEntry))
            {
                return;
            }

            DataEntryConnectionTypeManager.RegisterAddOn(dataEntryAddOn, isAddOn);
        }

        public static void Register(string addOnFileName, ISessionImportAddOn sessionImportAddOn, bool isAddOn)
        {
            if (!registerInternal(sessionImportAddOn, addOnFileName, AddOnType.Import))
            {
                return;
            }

            ImportExportManager.RegisterAddOn(sessionImportAddOn, isAddOn);
        }

        public static void RegisterIntegrated(ISessionImportAddOn importAddOn)
        {
            Register(null, importAddOn, false);
        }

        /// <summary>
        /// The cast selects the IVPNAddOn overload of Register. The object must implement
        /// IVPNAddOn, or the cast throws InvalidCastException.
        /// </summary>
        public static void RegisterIntegrated(IVPNAddOn2 vpnAddOn)
        {
            Register(null, (IVPNAddOn)vpnAddOn, false);
        }

        public static void RegisterIntegrated(ISessionAddOn sessionAddOn)
        {
            Register(null, sessionAddOn, false);
        }

        public static void RegisterIntegrated(IDataEntryAddOn dataEntryAddOn)
        {
            Register(null, dataEntryAddOn, false);
        }

        /// <summary>
        /// Maps a type to its localized label; any value not listed yields an empty string.
        /// </summary>
        public static string ToString(AddOnType addOnType)
        {
            switch (addOnType)
            {
                case AddOnType.Session:
                    return BusinessResources.AddOnType_Session;
                case AddOnType.VPN:
                    return BusinessResources.AddOnType_VPN;
                case AddOnType.Import:
                    return BusinessResources.AddOnType_Import;
                case AddOnType.SessionTool:
                    return BusinessResources.AddOnType_SessionTool;
                case AddOnType.ApplicationTool:
                    return BusinessResources.AddOnType_ApplicationTool;
                case AddOnType.DataSource:
                    return BusinessResources.AddOnType_DataSource;
                case AddOnType.DataEntry:
                    return BusinessResources.AddOnType_DataEntry;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Looks up the add-ons that the given connections need but are not installed
        /// </summary>
        public static void VerifyMissingAddons(IEnumerable<Connection> connectionList, bool forceShow = false)
        {
            // forceShow bypasses the user option that disables install attempts.
            if (!forceShow)
            {
                if (OptionManager.Options.MissingAddOnDirective == MissingAddOnDirective.DoNotTryToInstall)
                {
                    return;
                }
            }

            if (connectionList == null)
            {
                return;
            }

            string[] missingAddons = GetMissingAddOns(connectionList);

            // Stops when nothing is missing or when running under PowerShell.
            if (missingAddons.Length == 0 || PowerShellManager.IsPowerShell)
            {
                return;
            }
        }

        /// <summary>
        /// Deserializes the embedded AddOnInfos.xml manifest. A null result, or one that is not an
        /// AddOnInfo[], becomes an empty array. Entries whose ApplicationTag does not include this
        /// application are filtered out.
        /// </summary>
        private static AddOnInfo[] GetAddOnInfos()
        {
            var addOnInfos = SerializationManager.LoadObjectFromString(ManifestManager.GetText("AddOnInfos.xml"), typeof(AddOnInfo[])) as AddOnInfo[];

            if (addOnInfos == null)
            {
                return new AddOnInfo[0];
            }

            return addOnInfos.Where(delegate (AddOnInfo addOnInfo) { return IsSupportedApplication(addOnInfo.ApplicationTag); })
                .ToArray();
        }

        /// <summary>
        /// False when SupportHelper resolves no add-on connection type for the connection;
        /// otherwise true only for the storage-explorer add-on type.
        /// </summary>
        public static bool IsAzureExplorerSession(Connection connection)
        {
            var theType = global::RemoteDesktopManager.SupportHelper.GetAddOnConnectionType(connection);

            if (theType != null)
            {
                return theType == AddonConnectionType.AzureStorageExplorerAddOn;
            }

            return false;
        }

        /// <summary>
        /// Same test as above, for the AmmyyAdminAddOn connection type.
        /// </summary>
        public static bool IsAmmyyAdminSession(Connection connection)
        {
            var theType = global::RemoteDesktopManager.SupportHelper.GetAddOnConnectionType(connection);

            if (theType != null)
            {
                return theType == AddonConnectionType.AmmyyAdminAddOn;
            }

            return false;
        }

        /// <summary>
        /// Both ID and type must match, so registering one ID under two different AddOnTypes is
        /// allowed.
        /// </summary>
        private static bool internalManifestExists(Guid addOnID, AddOnType addOnType)
        {
            return addOnDescriptorList.Any(descriptor => descriptor.AddOnID == addOnID && descriptor.AddOnType == addOnType);
        }

        private static string internalIV()
        { 
            return "ADDON_ENCRYPTION_KEY_PLACEHOLDER";
        }

        /// <summary>
        /// Shared first step of every Register overload. A false result tells the caller to skip
        /// the kind-specific registration. A null add-on fails silently. A duplicate (ID, type)
        /// pair shows an error message and fails.
        /// </summary>
        private static bool registerInternal(IAddOn addOn, string addOnFileName, AddOnType addOnType)
        {
            if (addOn == null)
            {
                return false;
            }

            if (internalManifestExists(addOn.AddOnID, addOnType))
            {
                UIService.ShowErrorMessage(string.Format(MsgResources.DuplicateAddOnID, addOn.Name, addOn.AddOnID), false);
                return false;
            }

            var image = addOn.SmallImage;

            // Add-ons without a small image get the generic session add-on image, so every
            // descriptor has an Image.
            if (image == null)
            {
                image = Core.Graphics.Image.ImageNamed(Resources.SessionAddOnSmall);
            }

            // The descriptor is recorded before the kind-specific manager sees the add-on. A later
            // failure there leaves the ID taken.
            addOnDescriptorList.Add(new AddOnDescriptor(addOnFileName, addOn.Name, FileUtils.GetFileVersion(addOnFileName), image, addOn.AddOnID, addOnType));

            return true;
        }

        /// <summary>
        /// Host services passed to AddOnServices.Init in Load. Most members forward to the
        /// application's managers, UIService or LogManager.
        /// </summary>
        public class AddOnServiceProvider : IAddOnServices7
        {
            #region Constructors
            public AddOnServiceProvider()
            {
            }
            #endregion

            #region Properties
            public string ApplicationExecutingLocation
            {
                get { return Services.Managers.SystemManager.SystemManager.AssemblyExecutingLocation; }
            }

            public string ApplicationName
            {
                get { return null; }
            }

            public string ApplicationVersion
            {
                get { return Services.Managers.SystemManager.SystemManager.AssemblyVersion; }
            }

            public string CurrentGroup
            {
                get { return UIService.FrmMain.CurrentGroup; }
            }

            /// <summary>
            /// Reports local passwords as disabled when no data source settings are loaded; the
            /// same rule holds for DisableSharedPassword below.
            /// </summary>
            public bool DisableLocalPassword
            {
                get
                {
                    if (ConnectionManager.DataSourceSettings == null)
                    {
                        return true;
                    }

                    return ConnectionManager.DataSourceSettings.DisableLocalPassword;
                }
            }

            public bool DisableSharedPassword
            {
                get
                {
                    if (ConnectionManager.DataSourceSettings == null)
                    {
                        return true;
                    }

                    return ConnectionManager.DataSourceSettings.DisableSharedPassword;
                }
            }

            public bool IsEnterprise
            {
                get { return SystemExtension.IsEnterprise; }
            }

            public string TempDirectory
            {
                get { return FileManager.TempDirectory; }
            }

            #endregion

            #region Methods
            /// <summary>
            /// Builds a DataEntry connection through ConnectionManager, then applies the name and
            /// adds the requested data entry kind before returning it as ISessionDataEntry.
            /// </summary>
            public ISessionDataEntry CreateDataEntry(string name, DataEntryConnectionKind kind)
            {
                var connection = ConnectionManager.CreateConnectionInstance(ConnectionType.DataEntry, true);

                connection.Name = name;
                connection.ConnectionType = ConnectionType.DataEntry;
                connection.AddDataEntryKind(kind);

                return connection;
            }

            /// <summary>
            /// The host is set only when non-empty, so an empty host keeps whatever the group or
            /// template supplied.
            /// </summary>
            public ISessionDataEntry CreateNewConnection(string name, string host, string group, string template, ConnectionKind kind)
            {
                var session = ConnectionManager.CreateNewConnection(group, template, kind);

                session.Name = name;

                if (!string.IsNullOrEmpty(host))
                {
                    session.HostWithPort = host;
                }

                return session;
            }

            /// <summary>
            /// The instance is created as RDPConfigured, then ConnectionType is overwritten with
            /// kind. The returned session therefore has the requested kind.
            /// </summary>
            public ISession CreateSession(string name, string host, ConnectionKind kind)
            {
                var connection = ConnectionManager.CreateConnectionInstance(ConnectionType.RDPConfigured, true);

                connection.Name = name;
                connection.ConnectionType = kind;
                connection.HostWithPort = host;

                return connection;
            }

            /// <summary>
            /// Returns null when the XML does not deserialize to a Connection, because of the "as"
            /// cast.
            /// </summary>
            public ISession CreateSession(string xml)
            {
                return SerializationManager.LoadObjectFromString(xml, typeof(Connection)) as Connection;
            }

            /// <summary>
            /// Same key derivation as AddOnManager.Decrypt: the internalIV prefix followed by the
            /// addOnID text.
            /// </summary>
            public string Decrypt(string encryptedValue, string addOnID)
            {
                return EncryptionManager.DecryptBasic(encryptedValue, internalIV() + addOnID);
            }

            public string Encrypt(string value, string addOnID)
            {
                return EncryptionManager.EncryptBasic(value, internalIV() + addOnID);
            }

            public bool EnsureConfiguredInstallationPath(string applicationName)
            {
                return InstallationPathManager.EnsureConfigured(applicationName);
            }

            public string ExpandVariables(string value)
            {
                return VariableManager.ExpandVariables(value);
            }

            public object GetApplicationSetting(string containerName, string propertyName)
            {
                return OptionManager.Options.GetProperty(containerName, propertyName);
            }

            public string GetExecutableOverride(string applicationName, string defaultExecutable)
            {
                return InstallationPathManager.GetExecutableOverride(applicationName);
            }

            public string GetGlobalAddOnSettings(Guid addOnID)
            {
                return OptionManager.Options.GetGlobalAddOnSettings(addOnID);
            }

            public string GetInstallationPath(string applicationName)
            {
                return GetInstallationPath(applicationName, false);
            }

            public string GetInstallationPath(string applicationName, bool useSelectionDialog)
            {
                return InstallationPathManager.GetPath(applicationName, true, true, useSelectionDialog);
            }

            /// <summary>
            /// Falls back to the resource name itself when localization returns null or empty text,
            /// so callers always get a non-empty string for a non-empty name.
            /// </summary>
            public string GetResourceString(string resourceName)
            {
                string localizedText = LocalizationManager.GetUIText(resourceName, false);

                if (!string.IsNullOrEmpty(localizedText))
                {
                    return localizedText;
                }

                return resourceName;
            }

            public void HideWaitProgress()
            {
            }

            /// <summary>
            /// Emits a hidden span holding the password-encrypted data. A new GUID is used as the
            /// element id on each call, so repeated exports on one page do not collide.
            /// </summary>
            public string HtmlExportProtectedData(string data, string password)
            {
                return string.Format("<span id=\"{0}\" style=\"display:none\">{1}</span>", Guid.NewGuid().ToString(), EncryptionUtils.GibberishAesEncrypt(data, password));
            }

            public bool IsWindowPresent(string name, string filter = null)
            {
                return false;
            }

            public void LogDebug(Exception exception)
            {
                LogManager.LogDebug(exception);
            }

            public void LogDebug(string message)
            {
                LogManager.LogDebug(message, DebugLevel.Diagnostics);
            }

            public void LogDebugError(Exception exception)
            {
                LogManager.LogDebug(exception);
            }

            public void LogError(Exception exception)
            {
                LogManager.LogError(exception);
            }

            public void LogError(string errorMessage)
            {
                LogManager.LogError(errorMessage);
            }

            public void LogInfo(string message)
            {
                LogManager.LogInfo(message);
            }

            public void LogSessionClose(Guid externalConnectionAddResultId)
            {
                LogManager.LogConnectionClosedManual(externalConnectionAddResultId);
            }

            public void LogSilentError(Exception exception)
            {
                LogManager.LogSilentError(exception);
            }

            /// <summary>
            /// Returns without changes when startInfo is null or the session is not a Connection.
            /// </summary>
            public void PrepareRunAs(ProcessStartInfo startInfo, ISession session)
            {
                if (startInfo == null)
                {
                    return;
                }

                var connection = session as Connection;

                if (connection == null)
                {
                    return;
                }

                var credentialType = connection.RunAsConnection.CredentialSource;
            }


            /// <summary>
            /// Options are written to storage only when SetProperty reports success; a failed set
            /// leaves the stored options untouched and returns false.
            /// </summary>
            public bool SaveApplicationSetting(string containerName, string propertyName, object value)
            {
                bool success = OptionManager.Options.SetProperty(containerName, propertyName, value);

                if (success)
                {
                    OptionManager.SaveOptions(false);
                }

                return success;
            }

            /// <summary>
            /// Same persist-on-success rule as SaveApplicationSetting, applied to the per-add-on
            /// global settings string.
            /// </summary>
            public bool SaveGlobalAddOnSettings(Guid addOnID, string data)
            {
                bool success = OptionManager.Options.SaveGlobalAddOnSettings(addOnID, data);

                if (success)
                {
                    OptionManager.SaveOptions(false);
                }

                return success;
            }

            public void SendKey(string sequence, int delay)
            {
                Kernel.SendKeyService.Send(sequence, delay, 50, null, false);
            }

            public void ShowAsteriskMessage(string message)
            {
            }

            public bool ShowConfirmationMessage(string message)
            {
                return UIService.ShowConfirmationMessage(message);
            }

            public bool ShowErrorMessage(string message)
            {
                return UIService.ShowErrorMessage(message);
            }

            public void ShowLogFile(string text, string fileName, bool scrollToEnd, bool canClear)
            {
            }

            public void ShowMessage(string message)
            {
                UIService.ShowMessage(message);
            }

            public void ShowValidationMessage(string message)
            {
                UIService.ShowValidationMessage(message);
            }

            public void ShowWaitProgress(string text)
            {
            }

            public void ShowWaitProgress(string text, int delay)
            {
            }

            public void ShowWaitProgress(int value, int maxValue, string text)
            {
            }

            public void ShowWaitVPN(int delay)
            {
                VPNManager.ShowWaitVPN(delay);
            }

            public void ShowWarningMessage(string message)
            {
                UIService.ShowWarningMessage(message);
            }

            public void Sleep(int sleepTime)
            {
                UIService.Sleep(sleepTime);
            }

            public void Sleep(int sleepTime, string message)
            {
                UIService.Sleep(sleepTime);
            }

            #endregion
        }
    }
}
