/*
 * Manages connection templates of three kinds. Local templates live in the options object and are
 * saved through OptionManager. Shared templates sit in an in-memory list and are written to the
 * data source through ConnectionManager. Per-type default templates and the personal credential
 * and private-key templates are kept as files. The support flags read the current data source to
 * decide which kinds are allowed. Creation methods either load the first connection from a
 * template file or build a fresh instance from a type descriptor, and instance setup records the
 * template source ID and gives the copy new IDs.
 */
using System;
using System.IO;
using System.Linq;
using Core;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class TemplateManager
    {
        /// <summary>
        /// Static backing list for SharedTemplates, shared by every caller in the process;
        /// AddSharedTemplate fills it and RemoveSharedTemplate takes entries out, and nothing here
        /// persists the list itself.
        /// </summary>
        private static readonly SortableBindingList<Connection> shareTemplates = new SortableBindingList<Connection>();

        /// <summary>
        /// False when no data source is loaded; true for non-advanced sources and for the Off, Demo
        /// and Xml types; otherwise the data source setting AllowLocalPasswordTemplates decides.
        /// </summary>
        public static bool IsLocalPasswordTemplateSupported
        {
            get
            {
                if (DataSourceManager.DataSource == null)
                {
                    return false;
                }

                // With Local DataSources, we give the user complete control over his templates
                if (!DataSourceManager.IsAdvancedDataSource)
                {
                    return true;
                }

                // Off, Demo and Xml sources allow local password templates even when they count as
                // advanced.
                if (DataSourceManager.DataSource.DataSourceType == DataSourceType.Off ||
                    DataSourceManager.DataSource.DataSourceType == DataSourceType.Demo ||
                    DataSourceManager.DataSource.DataSourceType == DataSourceType.Xml ||
                    !DataSourceManager.IsAdvancedDataSource)
                {
                    return true;
                }

                return DataSourceManager.DataSourceSettings.AllowLocalPasswordTemplates;
            }
        }

        /// <summary>
        /// After the file is deleted, CreateMyPersonalCredentials falls back to a new default
        /// credential connection, or to null when called with allowNull.
        /// </summary>
        public static void ResetMyPersonalCredentialTypeTemplate()
        {
            string fileName = GetMyPersonalCredentialTypeTemplatePath();
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
        }

        /// <summary>
        /// After the file is deleted, CreateMyPersonalPrivateKey falls back to a new private-key
        /// credential, or to null when called with allowNull.
        /// </summary>
        public static void ResetMyPersonalPrivateKeyTemplate()
        {
            string fileName = GetMyPersonalPrivateKeyTemplatePath();
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
        }

        /// <summary>
        /// Same order of checks as IsLocalPasswordTemplateSupported, but an advanced source outside
        /// Off, Demo and Xml answers with AllowLocalTemplates.
        /// </summary>
        public static bool IsLocalTemplateSupported
        {
            get
            {
                if (DataSourceManager.DataSource == null)
                {
                    return false;
                }

                // With Local DataSources, we give the user complete control over his templates
                if (!DataSourceManager.IsAdvancedDataSource)
                {
                    return true;
                }

                if (DataSourceManager.DataSource.DataSourceType == DataSourceType.Off ||
                    DataSourceManager.DataSource.DataSourceType == DataSourceType.Demo ||
                    DataSourceManager.DataSource.DataSourceType == DataSourceType.Xml)
                {
                    return true;
                }

                return DataSourceManager.DataSourceSettings.AllowLocalTemplates;
            }
        }

        /// <summary>
        /// Shared templates need an advanced data source, and even then the AllowSharedTemplates
        /// setting must be on.
        /// </summary>
        public static bool IsSharedTemplateSupported
        {
            get
            {
                if (DataSourceManager.DataSource == null)
                {
                    return false;
                }

                if (!DataSourceManager.IsAdvancedDataSource)
                {
                    return false;
                }

                return DataSourceManager.DataSourceSettings.AllowSharedTemplates;
            }
        }

        /// <summary>
        /// This is the options list itself, so changes made through it are stored only when
        /// OptionManager.SaveOptions runs, as AddLocalTemplate and RemoveLocalTemplate do.
        /// </summary>
        public static SortableBindingList<Connection> LocalTemplates => OptionManager.Options.Templates;

        public static SortableBindingList<Connection> SharedTemplates => shareTemplates;

        /// <summary>
        /// Builds a new list on every get, so adding to or removing from the result changes neither
        /// source list.
        /// </summary>
        public static SortableBindingList<Connection> Templates
        {
            get
            {
                SortableBindingList<Connection> templates = new SortableBindingList<Connection>();
        
                // Shared entries go in before local ones, so a shared and a local template with
                // the same name sit shared-first before the sort.
                templates.AddRange(SharedTemplates);
                templates.AddRange(LocalTemplates);
                // Ordinal case-insensitive sort by TemplateName, so "rdp" comes before "SSH"; a
                // null name on the left side is compared as an empty string.
                templates.Sort((c1, c2) => string.Compare(c1.TemplateName.NullToEmpty(), c2.TemplateName, StringComparison.OrdinalIgnoreCase));
        
                return templates;
            }
        }

        /// <summary>
        /// Removes the instance first so it is never listed twice, then flags it as local and
        /// saves; RemoveLocalTemplate also saves, so one call writes the options twice.
        /// </summary>
        public static void AddLocalTemplate(Connection connection)
        {
            // Runs before the null check, which is harmless because RemoveLocalTemplate returns at
            // once on null.
            RemoveLocalTemplate(connection);
            if (connection == null)
            {
                return;
            }

            connection.SharedTemplate = false;
            connection.LocalTemplate = true;

            OptionManager.Options.Templates.Add(connection);
            OptionManager.SaveOptions();
        }

        /// <summary>
        /// Replaces any shared template with the same ID, with the ID compared as a
        /// case-insensitive string. When addConnection is false, only the in-memory list changes
        /// and nothing is written to the data source.
        /// </summary>
        public static void AddSharedTemplate(Connection connection, bool addConnection = true)
        {
            if (connection == null)
            {
                return;
            }

            connection.SharedTemplate = true;
            connection.LocalTemplate = false;

            // Looked up before the new entry is added, so the old entry with this ID is dropped
            // and the list holds one entry per ID.
            Connection connectionBackup = FindSharedTemplate(connection.ID.ToString());
            if (connectionBackup != null)
            {
                SharedTemplates.Remove(connectionBackup);
            }

            if (addConnection)
            {
                ConnectionManager.AddConnection(ConnectionManager.DataSource, connection);
            }
            SharedTemplates.Add(connection);
        }

        /// <summary>
        /// Copies the chosen groups of fields from source onto destination; the name is always
        /// copied and the ID is set at the very end. Both VPN and custom image are off by default,
        /// unlike the other switches.
        /// </summary>
        public static void ApplySpecificSettingsToTemplate(Connection destination, Connection source, bool applyHost = true, bool applyUsername = true, bool applyDomain = true, bool applyPassword = true, bool applyDescription = true, bool applyGroup = true, bool applyVPN = false, bool applyInformation = true, bool applyCustomImage = false)
        {
            if (destination == null || source == null)
            {
                return;
            }

            destination.Name = source.Name;

            if (applyHost)
            {
                string host = source.Host;
                string destinationHost = destination.Host;
                // With a null destination host, the source host is copied unchanged.
                if (destinationHost != null)
                {
                    // If the destination host holds the host variable followed by a port, the
                    // variable is replaced by the source host and the port stays.
                    if (destinationHost.Contains(VariableManager.HostVariable))
                    {
                        host = destinationHost.Replace(VariableManager.HostVariable, host);
                    }

                    // Each replacement starts again from destinationHost, so when several
                    // variables are present the last matching one decides the result. The
                    // host-without-domain value is computed from the host after any earlier
                    // replacement.
                    if (destinationHost.Contains(VariableManager.HostWithoutDomainVariable))
                    {
                        string hostWithoutDomain = VariableManager.GetHostWithoutDomain(host);
                        host = destinationHost.Replace(VariableManager.HostWithoutDomainVariable, hostWithoutDomain);
                    }

                    if (destinationHost.Contains(VariableManager.RemoteManagementServerHostVariable))
                    {
                        // Only the host part of the remote management URL is used; a missing or
                        // relative URL yields an empty string, which removes the variable from the
                        // host.
                        var hostFromUrl = Uri.TryCreate(source.MetaInformation.ServerRemoteManagementUrl, UriKind.Absolute, out var uri)?
                            uri.Host:
                            string.Empty;
                        host = destinationHost.Replace(VariableManager.RemoteManagementServerHostVariable, hostFromUrl);
                    }
                }

                destination.Host = host;
            }

            // Prepare works on a clone so source stays untouched; credential fields are read from
            // this prepared copy, while every other field comes straight from source.
            Connection connectionForCredentials = ConnectionManager.Prepare(source.Clone(), true, false);

            if (applyUsername)
            {
                destination.HostUserName = connectionForCredentials.HostUserName;
            }
            if (applyDomain)
            {
                destination.HostDomain = connectionForCredentials.HostDomain;
            }
            if (applyPassword)
            {
                destination.HostPassword = connectionForCredentials.HostPassword;
            }
            if (applyDescription)
            {
                destination.Description = source.Description;
                destination.DescriptionRtf = source.DescriptionRtf;
                destination.DescriptionUrl = source.DescriptionUrl;
            }
            if (applyGroup)
            {
                destination.Group = source.Group;
            }
           
            // Cloned so the destination does not share one VPN object with the source.
            if (applyVPN)
            {
                destination.VPN = source.VPN.Clone();
            }

            // Each custom field moves as a set of value, title and hidden flag, and only when the
            // source value is non-empty, so an empty source field leaves the destination's field
            // as it was.
            if (applyInformation)
            {
                // Custom fields
                if (!string.IsNullOrEmpty(source.MetaInformation.CustomField1Value))
                {
                    destination.MetaInformation.CustomField1Value = source.MetaInformation.CustomField1Value;
                    destination.MetaInformation.CustomField1Title = source.MetaInformation.CustomField1Title;
                    destination.MetaInformation.CustomField1Hidden = source.MetaInformation.CustomField1Hidden;
                }

                if (!string.IsNullOrEmpty(source.MetaInformation.CustomField2Value))
                {
                    destination.MetaInformation.CustomField2Value = source.MetaInformation.CustomField2Value;
                    destination.MetaInformation.CustomField2Title = source.MetaInformation.CustomField2Title;
                    destination.MetaInformation.CustomField2Hidden = source.MetaInformation.CustomField2Hidden;
                }

                if (!string.IsNullOrEmpty(source.MetaInformation.CustomField3Value))
                {
                    destination.MetaInformation.CustomField3Value = source.MetaInformation.CustomField3Value;
                    destination.MetaInformation.CustomField3Title = source.MetaInformation.CustomField3Title;
                    destination.MetaInformation.CustomField3Hidden = source.MetaInformation.CustomField3Hidden;
                }

                if (!string.IsNullOrEmpty(source.MetaInformation.CustomField4Value))
                {
                    destination.MetaInformation.CustomField4Value = source.MetaInformation.CustomField4Value;
                    destination.MetaInformation.CustomField4Title = source.MetaInformation.CustomField4Title;
                    destination.MetaInformation.CustomField4Hidden = source.MetaInformation.CustomField4Hidden;
                }

                if (!string.IsNullOrEmpty(source.MetaInformation.CustomField5Value))
                {
                    destination.MetaInformation.CustomField5Value = source.MetaInformation.CustomField5Value;
                    destination.MetaInformation.CustomField5Title = source.MetaInformation.CustomField5Title;
                    destination.MetaInformation.CustomField5Hidden = source.MetaInformation.CustomField5Hidden;
                }

                // The remaining asset and host-role fields are copied without checks, so empty or
                // default source values overwrite the destination's.
                destination.MetaInformation.SerialNumber = source.MetaInformation.SerialNumber;
                destination.MetaInformation.ServiceTag = source.MetaInformation.ServiceTag;
                destination.MetaInformation.Site = source.MetaInformation.Site;
                destination.MetaInformation.SupportServiceLevel = source.MetaInformation.SupportServiceLevel;
                destination.MetaInformation.Architecture = source.MetaInformation.Architecture;
                destination.MetaInformation.Cpu = source.MetaInformation.Cpu;
                destination.MetaInformation.Memory = source.MetaInformation.Memory;
                destination.MetaInformation.Monitors = source.MetaInformation.Monitors;
                destination.MetaInformation.AssetTag = source.MetaInformation.AssetTag;
                destination.MetaInformation.IsHyperVServer = source.MetaInformation.IsHyperVServer;
                destination.MetaInformation.IsJumpHost = source.MetaInformation.IsJumpHost;
                destination.MetaInformation.IsTerminalServer = source.MetaInformation.IsTerminalServer;
                destination.MetaInformation.IsVMwareServer = source.MetaInformation.IsVMwareServer;
                destination.MetaInformation.IsXenServer = source.MetaInformation.IsXenServer;
                destination.MetaInformation.IsVirtualMachine = source.MetaInformation.IsVirtualMachine;
                destination.MetaInformation.VirtualMachineName = source.MetaInformation.VirtualMachineName;
            }

            if (applyCustomImage)
            {
                destination.Image = source.Image;
            }

            /*--- This part must stay last ---*/
            destination.ID = source.ID;
        }

        /// <summary>
        /// Overload without a sub-template ID; reset defaults to false, so a loaded template keeps
        /// its name and ID.
        /// </summary>
        public static Connection CreateDefaultTypeTemplate(string defaultTemplateTypeId, bool allowNull, string currentGroup, bool reset = false)
        {
            return CreateDefaultTypeTemplate(defaultTemplateTypeId, null, allowNull, currentGroup, reset);
        }

        /// <summary>
        /// With reset, TemplateName is cleared and the ID is reset, so the result is used as a new
        /// connection rather than as the stored template; a null result skips this step.
        /// </summary>
        public static Connection CreateDefaultTypeTemplate(string defaultTemplateTypeId, string templateSubModeID, bool allowNull, string currentGroup, bool reset = false)
        {
            Connection template = CreateDefaultTypeTemplateInternal(defaultTemplateTypeId, templateSubModeID, allowNull, currentGroup);
            if (reset)
            {
                if (template != null)
                {
                    template.TemplateName = string.Empty;
                    Connection.ResetID(template);
                }
            }

            return template;
        }

        /// <summary>
        /// Turns the type and subtype into a type ID through the matching type manager, and always
        /// resets name and ID; the following overloads do the same for their own type families.
        /// </summary>
        public static Connection CreateDefaultTypeTemplate(ConnectionType connectionType, string connectionSubType, bool allowNull, string currentGroup)
        {
            return CreateDefaultTypeTemplate(ConnectionTypeManager.GetTypeID(connectionType, connectionSubType), allowNull, currentGroup, true);
        }
        
        public static Connection CreateDefaultTypeTemplate(GroupConnectionType connectionType, string connectionSubType, bool allowNull, string currentGroup)
        {
            return CreateDefaultTypeTemplate(GroupConnectionTypeManager.GetTypeID(connectionType, connectionSubType), allowNull, currentGroup, true);
        }
        
        public static Connection CreateDefaultTypeTemplate(DataEntryConnectionType connectionType, string connectionSubType, bool allowNull, string currentGroup)
        {
            return CreateDefaultTypeTemplate(DataEntryConnectionTypeManager.GetTypeID(connectionType, connectionSubType), allowNull, currentGroup, true);
        }
        
        public static Connection CreateDefaultTypeTemplate(CredentialResolverConnectionType connectionType, string connectionSubType, bool allowNull, string currentGroup)
        {
            return CreateDefaultTypeTemplate(CredentialTypeManager.GetTypeID(connectionType, connectionSubType), allowNull, currentGroup, true);
        }
        
        public static Connection CreateDefaultTypeTemplate(DocumentConnectionType connectionType, string connectionSubType, bool allowNull, string currentGroup)
        {
            return CreateDefaultTypeTemplate(DocumentTypeManager.GetTypeID(connectionType, connectionSubType), allowNull, currentGroup, true);
        }

        /// <summary>
        /// Local templates are searched before shared ones; the found template is copied so the
        /// stored one is not changed, then given new IDs by InitializeTemplateInstance.
        /// </summary>
        public static Connection CreateFromTemplate(string id)
        {
            // Template cloning
            Connection connectionTemplate = FindTemplate(id);
            if (connectionTemplate == null)
            {
                return null;
            }

            Connection template = connectionTemplate.Copy();

            InitializeTemplateInstance(template);

            return template;
        }

        /// <summary>
        /// When the file is missing, returns null if allowNull is set, otherwise a new unsaved
        /// credential connection with the default name. A file that does not load as a Connection
        /// array, or an empty array, returns null even when allowNull is false.
        /// </summary>
        public static Connection CreateMyPersonalCredentials(bool allowNull = false)
        {
            string myPersonalTemplateFileName = GetMyPersonalCredentialTypeTemplatePath();
            if (!File.Exists(myPersonalTemplateFileName))
            {
                if (allowNull)
                {
                    return null;
                }

                Connection defaultCredentialConnection = ConnectionManager.CreateConnectionInstance(ConnectionType.Credential, false);
                defaultCredentialConnection.Name = BusinessResources.CredentialSourceMode_MyDefault;
                return defaultCredentialConnection;
            }

            // Only the first element of the stored array is used; the save methods write
            // one-element arrays.
            if (!(SerializationManager.LoadObjectFromFile(myPersonalTemplateFileName, typeof(Connection[])) is Connection[] templates))
            {
                return null;
            }

            if (templates.Length == 0)
            {
                return null;
            }

            // guarantee name for datasource defined template
            templates[0].Name = BusinessResources.CredentialSourceMode_MyDefault;
            return templates[0];
        }

        /// <summary>
        /// Works like CreateMyPersonalCredentials, but the fallback is a credential connection of
        /// type PrivateKey and it gets the private-key default name.
        /// </summary>
        public static Connection CreateMyPersonalPrivateKey(bool allowNull = false)
        {
            string personalTemplateFileName = GetMyPersonalPrivateKeyTemplatePath();
            if (!File.Exists(personalTemplateFileName))
            {
                if (allowNull)
                {
                    return null;
                }

                Connection defaultCredentialConnection = ConnectionManager.CreateConnectionInstance(ConnectionType.Credential, false);
                defaultCredentialConnection.Credentials.CredentialType = CredentialResolverConnectionType.PrivateKey;
                defaultCredentialConnection.Name = BusinessResources.CreateMyDefaultPrivateKey_MyDefaultPrivateKey;
                return defaultCredentialConnection;
            }

            if (!(SerializationManager.LoadObjectFromFile(personalTemplateFileName, typeof(Connection[])) is Connection[] templates))
            {
                return null;
            }

            if (templates.Length == 0)
            {
                return null;
            }

            // guarantee name for template
            templates[0].Name = BusinessResources.CreateMyDefaultPrivateKey_MyDefaultPrivateKey;
            return templates[0];
        }

        /// <summary>
        /// Loads or builds the type's default template with allowNull false, then hands a clone to
        /// the editor. The file is written only when the editor reports an edit, and true is
        /// returned only in that case.
        /// </summary>
        public static bool EditDefaultTypeTemplate(string defaultTemplateTypeId, string subTemplateId)
        {
            Connection defaultTypeConnection = CreateDefaultTypeTemplate(defaultTemplateTypeId, subTemplateId, false, string.Empty);
            defaultTypeConnection = defaultTypeConnection.Clone(false, true);

            var parameters = new ConnectionEditorParameters
            {
                Connection = defaultTypeConnection,
                IsNew = false,
                ShowSidebar = true,
                ConnectionEditMode = ConnectionEditMode.Credential 
            };

            if(UIService.ShowConnectionEditor(parameters) is ConnectionEditorResult dialog)
            {
                if (dialog.Edited)
                {
                    SaveDefaultTypeTemplate(defaultTemplateTypeId, subTemplateId, defaultTypeConnection);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// CreateMyPersonalCredentials is called without allowNull, so a missing file still gives a
        /// default connection to edit.
        /// </summary>
        public static bool EditMyPersonalCredentials()
        {
            Connection connection = CreateMyPersonalCredentials();
            // Only a connection with no credential type and no user name asks for a type;
            // cancelling that choice returns false before the editor opens.
            if (connection.Credentials.CredentialType == CredentialResolverConnectionType.None)
            {
                if (string.IsNullOrEmpty(connection.Credentials.UserName))
                {
                    var creadentialDialog = UIService.SelectCredentialType();
                    if (creadentialDialog.Canceled)
                    {
                        return false;
                    }

                    connection.Credentials.CredentialType = creadentialDialog.CredentialType;
                    connection.Credentials.ConnectionSubType = creadentialDialog.ConnectionSubType;
                }
            }

            // CanChangeType lets the user switch credential type in the editor; the general tab is
            // hidden.
            ConnectionEditorParameters parameters = new ConnectionEditorParameters
            {
                Connection = connection,
                IsNew = false,
                ShowSidebar = true,
                ConnectionEditMode = ConnectionEditMode.Credential,
                ShowGeneralTab = false,
                CanChangeType = true
            };

            if (UIService.ShowConnectionEditor(parameters) is ConnectionEditorResult dialog)
            {
                if (dialog.Edited)
                {
                    SaveMyPersonalCredentialTypeTemplate(connection);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The type is forced to PrivateKey even when the loaded file held another type, and the
        /// editor is locked to that type through CanChangeType false.
        /// </summary>
        public static bool EditMyPersonalPrivateKey()
        {
            Connection connection = CreateMyPersonalPrivateKey();
            connection.Credentials.CredentialType = CredentialResolverConnectionType.PrivateKey;

            ConnectionEditorParameters parameters = new ConnectionEditorParameters
            {
                Connection = connection,
                IsNew = false,
                ShowSidebar = true,
                ConnectionEditMode = ConnectionEditMode.Credential,
                ShowGeneralTab = false,
                CanChangeType = false,
                IsMyDefaultPrivateKeyMode = true
            };

            if (UIService.ShowConnectionEditor(parameters) is ConnectionEditorResult dialog)
            {
                if (dialog.Edited)
                {
                    SaveMyPersonalPrivateKeyTypeTemplate(connection);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// IDs are compared as upper-cased strings, so the GUID's letter case does not matter; id
        /// must not be null, because ToUpper is called on it.
        /// </summary>
        public static Connection FindLocalTemplate(string id)
        {
            return LocalTemplates.FirstOrDefault(c => c.ID.ToString().ToUpper() == id.ToUpper());
        }

        /// <summary>
        /// Empty or null names return null; the match is case-insensitive through ToUpper, and the
        /// first match in list order wins.
        /// </summary>
        public static Connection FindLocalTemplateByName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            return LocalTemplates.FirstOrDefault(c => c.TemplateName.ToUpper() == name.ToUpper());
        }

        public static Connection FindSharedTemplate(string id)
        {
            return SharedTemplates.FirstOrDefault(c => c.ID.ToString().ToUpper() == id.ToUpper());
        }

        public static Connection FindSharedTemplateByName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            return SharedTemplates.FirstOrDefault(c => c.TemplateName.ToUpper() == name.ToUpper());
        }

        /// <summary>
        /// A local template wins over a shared one with the same ID.
        /// </summary>
        public static Connection FindTemplate(string id)
        {
            return (FindLocalTemplate(id) ?? FindSharedTemplate(id));
        }

        /// <summary>
        /// A GUID-shaped name is looked up as an ID, local first. Other names are matched shared
        /// first and then local, which is the reverse order of FindTemplate.
        /// </summary>
        public static Connection FindTemplateByName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            if (Utils.StringUtils.IsGuid(name))
            {
                return FindTemplate(name);
            }

            return (FindSharedTemplateByName(name) ?? FindLocalTemplateByName(name));
        }

        /// <summary>
        /// Falls back from TemplateName to Name and then to the localized default label, so the
        /// result is never null.
        /// </summary>
        public static string GetTemplateName(Connection connection)
        {
            if (connection == null)
            {
                return string.Empty;
            }

            string name = connection.TemplateName;
            if (!string.IsNullOrEmpty(name))
            {
                return name;
            }

            if (!string.IsNullOrEmpty(connection.Name))
            {
                return connection.Name;
            }

            return UIResources.lblDefaultTemplate;
        }

        /// <summary>
        /// Only checks whether the file exists; it does not check that the file loads.
        /// </summary>
        public static bool HasDefaultTypeTemplate(string defaultTemplateTypeId, string subTemplateId)
        {
            return File.Exists(GetDefaultTypeTemplatePath(defaultTemplateTypeId, subTemplateId));
        }

        public static bool HasMyPersonalCredentialTypeTemplate()
        {
            return File.Exists(GetMyPersonalCredentialTypeTemplatePath());
        }

        public static bool HasMyPersonalPrivateKeyTemplate()
        {
            return File.Exists(GetMyPersonalPrivateKeyTemplatePath());
        }

        /// <summary>
        /// Turns a copied template into a new connection. The source ID is recorded and IDs are
        /// reset on it and its direct children, a template security group name is resolved to a
        /// group ID and then cleared, the shared flag is cleared, and a fresh GUID is assigned.
        /// </summary>
        public static void InitializeTemplateInstance(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            SetTemplateSourceID(connection, true);
            if (!string.IsNullOrEmpty(connection.TemplateSecurityGroup))
            {
                // The name is cleared after resolving, so a second call does not look the group up
                // again.
                connection.SecurityGroup = SecurityManager.GetSecurityGroupIDByName(connection.TemplateSecurityGroup);
                connection.TemplateSecurityGroup = string.Empty;
            }
            // On template instance, should not allow template update
            connection.SharedTemplate = false;

            // Set after SetTemplateSourceID, so TemplateSourceID still holds the template's
            // original ID while the instance ends up with a brand-new one.
            connection.ID = Guid.NewGuid();
        }

        /// <summary>
        /// Removes by list equality and saves the options even when nothing was removed.
        /// </summary>
        public static void RemoveLocalTemplate(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            OptionManager.Options.Templates.Remove(connection);
            OptionManager.SaveOptions();
        }

        /// <summary>
        /// The clone is taken before the instance is removed from the in-memory list and from the
        /// offline store. The deletion to trash in the data source is then done with that clone.
        /// </summary>
        public static void RemoveSharedTemplate(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            Connection copy = connection.Clone(true, false);
            SharedTemplates.Remove(connection);
            OfflineManager.RemoveConnection(ConnectionManager.DataSource, connection);
            bool hasMoved = ConnectionManager.DeleteConnection(ConnectionManager.DataSource, copy, ConnectionDataSourceDestination.Trash);
        }

        /// <summary>
        /// Deletes only the file without a sub-template ID; files saved for sub-templates of the
        /// same type stay.
        /// </summary>
        public static void ResetDefaultTypeTemplate(string defaultTemplateTypeId)
        {
            string fileName = GetDefaultTypeTemplatePath(defaultTemplateTypeId, null);
            if (!File.Exists(fileName))
            {
                return;
            }

            File.Delete(fileName);
        }

        /// <summary>
        /// Wrapped in a one-element array, because CreateMyPersonalCredentials reads an array and
        /// takes its first element.
        /// </summary>
        public static void SaveMyPersonalCredentialTypeTemplate(Connection connection)
        {
            Connection[] connectionArray = { connection };
            ImportExportManager.ExportToRDMFile(GetMyPersonalCredentialTypeTemplatePath(), connectionArray);
        }

        /// <summary>
        /// Wrapped in a one-element array, because CreateMyPersonalPrivateKey reads an array and
        /// takes its first element.
        /// </summary>
        public static void SaveMyPersonalPrivateKeyTypeTemplate(Connection connection)
        {
            Connection[] connectionArray = { connection };
            ImportExportManager.ExportToRDMFile(GetMyPersonalPrivateKeyTemplatePath(), connectionArray);
        }

        /// <summary>
        /// A null list is passed to the dialog.
        /// </summary>
        public static Connection SelectTemplate()
        {
            return SelectTemplate(false, null);
        }

        /// <summary>
        /// A null or empty ID array falls back to the dialog with a null list. Unknown IDs are
        /// skipped, so the dialog can receive an empty array rather than null.
        /// </summary>
        public static Connection SelectTemplate(Guid[] templatesID)
        {
            if (templatesID == null || templatesID.Length == 0)
            {
                return SelectTemplate(false, null);
            }

            SortableBindingList<Connection> templates = new SortableBindingList<Connection>();
            foreach (Guid id in templatesID)
            {
                Connection connection = FindTemplate(id.ToString());
                if (connection != null)
                {
                    templates.Add(connection);
                }
            }

            // Same case-insensitive name ordering as the Templates property.
            templates.Sort((c1, c2) => string.Compare(c1.TemplateName.NullToEmpty(), c2.TemplateName, StringComparison.OrdinalIgnoreCase));
            return SelectTemplate(false, templates.ToArray());
        }

        /// <summary>
        /// OK returns a copy of the chosen template, with its IDs reset unless keepId is set, and
        /// Cancel returns null. Any other dialog result gives a new RDPConfigured connection.
        /// </summary>
        public static Connection SelectTemplate(bool keepId, Connection[] templates)
        {
            var result = UIService.ShowSelectTemplate(templates);

            switch (result.Result)
            {
                case System.Windows.Forms.DialogResult.OK:
                    Connection connection = FindTemplate(result.TemplateId).Copy();
                    SetTemplateSourceID(connection, !keepId);
                    return connection;
                case System.Windows.Forms.DialogResult.Cancel:
                    return null;
            }

            return ConnectionManager.CreateConnectionInstance(ConnectionType.RDPConfigured, true);
        }

        /// <summary>
        /// Opens the dialog in multi-select mode and returns the chosen IDs only on OK, otherwise
        /// null.
        /// </summary>
        public static Guid[] SelectTemplatesID()
        {
            var result = UIService.ShowSelectTemplate(null, false, true);
            if (result.Result == System.Windows.Forms.DialogResult.OK)
            {
                return result.TemplateIds;
            }

            return null;
        }

        /// <summary>
        /// Records each ID as TemplateSourceID before any reset, so the source ID keeps the
        /// template's ID. Only the direct children are handled, not their own children.
        /// </summary>
        public static void SetTemplateSourceID(Connection connection, bool resetID)
        {
            connection.TemplateSourceID = connection.ID.ToString();
            if (resetID)
            {
                Connection.ResetID(connection);
            }

            foreach (Connection connect in connection.Children)
            {
                connect.TemplateSourceID = connect.ID.ToString();
                if (resetID)
                {
                    Connection.ResetID(connect);
                }
            }
        }

        /// <summary>
        /// The current group is applied only when it is non-empty and the connection has no group,
        /// so a group stored in the template always wins.
        /// </summary>
        private static Connection ApplyDefaultGroupToDefaultConnection(Connection connection, string currentGroup)
        {
            if (connection == null || string.IsNullOrEmpty(currentGroup))
            {
                return connection;
            }

            if (string.IsNullOrEmpty(connection.Group))
            {
                connection.Group = currentGroup;
            }

            return connection;
        }

        /// <summary>
        /// A missing file gives null when allowNull is set; otherwise a fresh instance is built
        /// from the first descriptor whose type ID matches. Connection, credential, document and
        /// group descriptors are tried in that order, and when none match, an RDPConfigured
        /// connection is used.
        /// </summary>
        private static Connection CreateDefaultTypeTemplateInternal(string defaultTemplateTypeId, string templateSubModeID, bool allowNull, string currentGroup)
        {
            string path = GetDefaultTypeTemplatePath(defaultTemplateTypeId, templateSubModeID);
            if (!File.Exists(path))
            {
                if (allowNull)
                {
                    return null;
                }

                //Default Connection
                ConnectionTypeDescriptor connecitonTypeDescriptor = GetConnectionTypeDescriptor(defaultTemplateTypeId);
                if (connecitonTypeDescriptor != null)
                {
                    Connection defaultTypeConnection = ConnectionManager.CreateConnectionInstance(connecitonTypeDescriptor.ConnectionType, false);
                    defaultTypeConnection.ConnectionSubType = connecitonTypeDescriptor.SubType;
                    // The sub-template ID is applied only on this path; the credential, document
                    // and group paths ignore it.
                    connecitonTypeDescriptor.ApplySubTemplate(defaultTypeConnection, templateSubModeID);
                    return ApplyDefaultGroupToDefaultConnection(defaultTypeConnection, currentGroup);
                }

                CredentialResolverConnectionTypeDescriptor credentialConnecitonTypeDescriptor = GetCredentialConnectionTypeDescriptor(defaultTemplateTypeId);
                if (credentialConnecitonTypeDescriptor != null)
                {
                    Connection defaultTypeConnection = ConnectionManager.CreateConnectionInstance(ConnectionType.Credential, false);
                    defaultTypeConnection.Credentials.CredentialType = credentialConnecitonTypeDescriptor.ConnectionType;
                    defaultTypeConnection.Credentials.ConnectionSubType = credentialConnecitonTypeDescriptor.SubType;
                    return ApplyDefaultGroupToDefaultConnection(defaultTypeConnection, currentGroup);
                }

                DocumentTypeDescriptor documentTypeDescriptor = GetDocumentTypeDescriptor(defaultTemplateTypeId);
                if (documentTypeDescriptor != null)
                {
                    Connection defaultTypeConnection = ConnectionManager.CreateConnectionInstance(ConnectionType.Document, false);
                    defaultTypeConnection.Document.DocumentType = documentTypeDescriptor.ConnectionType;
                    defaultTypeConnection.Document.ConnectionSubType = documentTypeDescriptor.SubType;
                    return ApplyDefaultGroupToDefaultConnection(defaultTypeConnection, currentGroup);
                }

                GroupConnectionTypeDescriptor groupConnectionTypeDescriptor = GetGroupConnectionTypeDescriptor(defaultTemplateTypeId);
                if (groupConnectionTypeDescriptor != null)
                {
                    Connection defaultTypeConnection = ConnectionManager.CreateConnectionInstance(ConnectionType.Group, false);
                    defaultTypeConnection.GroupDetails.GroupType = groupConnectionTypeDescriptor.ConnectionType;
                    defaultTypeConnection.GroupDetails.ConnectionSubType = groupConnectionTypeDescriptor.SubType;
                    return ApplyDefaultGroupToDefaultConnection(defaultTypeConnection, currentGroup);
                }

                return ApplyDefaultGroupToDefaultConnection(ConnectionManager.CreateConnectionInstance(ConnectionType.RDPConfigured, false), currentGroup);
            }

            // A file that does not load as a Connection array, or an empty array, returns null
            // whatever allowNull says.
            if (!(SerializationManager.LoadObjectFromFile(path, typeof(Connection[])) is Connection[] templates))
            {
                return null;
            }

            if (templates.Length == 0)
            {
                return null;
            }

            // Only the first stored connection is used, and it is given the current group when its
            // own group is empty.
            return ApplyDefaultGroupToDefaultConnection(templates[0], currentGroup);
        }

        /// <summary>
        /// Linear search with an exact, case-sensitive TypeID match; the first match is returned,
        /// and null when none match.
        /// </summary>
        private static ConnectionTypeDescriptor GetConnectionTypeDescriptor(string typeId)
        {
            foreach (var connection in ConnectionTypeManager.Descriptors)
            {
                if (connection.TypeID == typeId)
                {
                    return connection;
                }
            }
            return null;
        }

        private static CredentialResolverConnectionTypeDescriptor GetCredentialConnectionTypeDescriptor(string typeId)
        {
            foreach (var connection in CredentialTypeManager.Descriptors)
            {
                if (connection.TypeID == typeId)
                {
                    return connection;
                }
            }
            return null;
        }

        private static DocumentTypeDescriptor GetDocumentTypeDescriptor(string typeId)
        {
            foreach (var connection in DocumentTypeManager.Descriptors)
            {
                if (connection.TypeID == typeId)
                {
                    return connection;
                }
            }
            return null;
        }

        private static GroupConnectionTypeDescriptor GetGroupConnectionTypeDescriptor(string typeId)
        {
            foreach (var connection in GroupConnectionTypeManager.Descriptors)
            {
                if (connection.TypeID == typeId)
                {
                    return connection;
                }
            }
            return null;
        }

        /// <summary>
        /// Builds the file name as typeId, then Sep and the sub-template ID when one is given, then
        /// Cltx. With typeId "A" and sub-template "B" the name is "A" + Sep + "B" + Cltx, and with
        /// no sub-template it is "A" + Cltx.
        /// </summary>
        private static string GetDefaultTypeTemplatePath(string typeId, string subTemplateId)
        {
            if (!string.IsNullOrEmpty(subTemplateId))
            {
                subTemplateId = Sep + subTemplateId;
            }

            return Path.Combine(FileManager.DefaultTypeTemplateDirectory, typeId + subTemplateId + Cltx);
        }

        /// <summary>
        /// Fixed file under the local application directory, shared by the Has, Reset, Create and
        /// Save methods for personal credentials.
        /// </summary>
        private static string GetMyPersonalCredentialTypeTemplatePath()
        {
            return Path.Combine(FileManager.LocalApplicationDirectory, Cmtp);
        }

        /// <summary>
        /// Fixed file under the local application directory, shared by the Has, Reset, Create and
        /// Save methods for the personal private key.
        /// </summary>
        private static string GetMyPersonalPrivateKeyTemplatePath()
        {
            return Path.Combine(FileManager.LocalApplicationDirectory, Cytm);
        }

        /// <summary>
        /// Writes a one-element array to the same path that CreateDefaultTypeTemplateInternal
        /// reads, so the next creation for this type and sub-template loads the saved connection.
        /// </summary>
        private static void SaveDefaultTypeTemplate(string typeId, string subTemplateId, Connection connection)
        {
            Connection[] connectionArray = { connection };
            ImportExportManager.ExportToRDMFile(GetDefaultTypeTemplatePath(typeId, subTemplateId), connectionArray);
        }
    }
}
