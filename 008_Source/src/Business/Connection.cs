using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class Connection : global::RemoteDesktopManager.AddOn.ISessionDataEntry
    {
        public Guid ID { get; set; } = Guid.NewGuid();

        public string Name { get; set; }

        public ConnectionType ConnectionType { get; set; }

        public CredentialsConnection Credentials { get; set; } = new CredentialsConnection();

        public GroupDetailsConnection GroupDetails { get; set; } = new GroupDetailsConnection();

        public string Host { get; set; }

        public string Group { get; set; }

        public string ConnectionSubType { get; set; }

        public int HostPort { get; set; }

        public static ConnectionConstructorType ConnectionConstructorType { get; set; }

        [XmlIgnore]
        public static bool IsLoading { get; set; }

        public Guid DataSourceID { get; set; }

        public string RepositoryID { get; set; }

        public string CreatedBy { get; set; }

        public DateTime CreationDateTime { get; set; }

        public string UpdatedBy { get; set; }

        public DateTime UpdateDateTime { get; set; }

        public string Status { get; set; }

        public string GroupTab { get; set; }

        public int SortPriority { get; set; }

        public int SubMode { get; set; }

        public string SecurityGroup { get; set; }

        public bool SecurityGroupInherited { get; set; }

        public bool SharedTemplate { get; set; }

        public string SharedTemplateId { get; set; }

        public string CredentialConnectionID { get; set; }

        public string PersonalConnectionID { get; set; }

        public bool IsPrivate { get; set; }

        public bool IsQuickConnect { get; set; }

        public bool OpenEmbedded { get; set; }

        public bool PromptCredentials { get; set; }

        public bool AllowPasswordVariable { get; set; }

        public bool ExludeFromOpenedSession { get; set; }

        public bool UsesSerialPorts { get; set; }

        public bool AllowConnectionSharingSource { get; set; }

        public bool DesktopComposition { get; set; }

        public bool DomainHostOverride { get; set; }

        public DomainOverrideType DomainOverrideType { get; set; }

        public ConnectionUserNameFormat UserNameFormat { get; set; }

        public ConnectionDisplayMode DisplayMode { get; set; }

        public DisplayMonitor DisplayMonitor { get; set; }

        public WebBrowserApplication WebBrowserApplication { get; set; }

        public AlternateHostMode AlternateHostMode { get; set; }

        public bool AlternateHostAllowCustomHost { get; set; }

        public bool AlternalteHostVPNBefore { get; set; }

        public string[] AlternateHostList { get; set; }

        public Connection[] Templates { get; set; }

        public Connection[] Children { get; set; } = new Connection[0];

        public DataEntryConnection DataEntry { get; set; } = new DataEntryConnection();

        public DocumentConnection Document { get; set; } = new DocumentConnection();

        public MetaInformationConnection MetaInformation { get; set; } = new MetaInformationConnection();

        public ConnectionEvents Events { get; set; } = new ConnectionEvents();

        public SecurityConnection Security { get; set; } = new SecurityConnection();

        public AddOnConnection AddOn { get; set; } = new AddOnConnection();

        public RDPConnection RDP { get; set; } = new RDPConnection();

        public ILOConnection ILO { get; set; } = new ILOConnection();

        public VNCConnection VNC { get; set; } = new VNCConnection();

        public FtpConnection Ftp { get; set; } = new FtpConnection();

        public LogMeInConnection LogMeIn { get; set; } = new LogMeInConnection();

        public PuttyConnection Putty { get; set; } = new PuttyConnection();

        public ToolsConnection Tools { get; set; } = new ToolsConnection();

        public VPNConnection VPN { get; set; } = new VPNConnection();

        public JumpConnection Jump { get; set; } = new JumpConnection();

        public DomainConnection Domain { get; set; } = new DomainConnection();

        [XmlIgnore]
        public JumpCommandConnection JumpCommand { get; set; } = new JumpCommandConnection();

        [XmlIgnore]
        public EmbeddedDataInfo EmbeddedDataInfo { get; set; }

        [XmlIgnore]
        public Connection Parent { get; set; }

        [XmlIgnore]
        public IntelligentCacheAction IntelligentCacheAction { get; set; }

        public OfflineAction OfflineAction { get; set; }

        [XmlIgnore]
        public bool PermissionChanged { get; set; }

        [XmlIgnore]
        public bool IsMerged { get; set; }

        [XmlIgnore]
        public string OldPassword { get; set; }

        [XmlIgnore]
        public string ClearTextPassword { get; set; }

        public string HostUserName { get; set; }

        public string HostPassword { get; set; }

        public string HostDomain { get; set; }

        [XmlIgnore]
        public string HostFull
        {
            get { return Host; }
            set { Host = value; }
        }

        [XmlIgnore]
        public string[] Groups
        {
            get { return string.IsNullOrEmpty(Group) ? new string[0] : Group.Split(';'); }
            set { Group = value == null ? null : string.Join(";", value); }
        }

        [XmlIgnore]
        public string GroupMain
        {
            get { return Groups.FirstOrDefault() ?? string.Empty; }
            set { Groups = new[] { value }.Concat(Groups.Skip(1)).ToArray(); }
        }

        [XmlIgnore]
        public string PathName => string.IsNullOrEmpty(GroupMain) ? Name : GroupMain + "\\" + Name;

        [XmlIgnore]
        public string NameFormatted => Name;

        [XmlIgnore]
        public bool ContainsChildren => Children != null && Children.Length > 0;

        [XmlIgnore]
        public bool IsChild => Parent != null;

        [XmlIgnore]
        public bool IsJump => Jump != null && Jump.JumpType != JumpType.Disable;

        [XmlIgnore]
        public bool IsSession => ConnectionType != ConnectionType.Group && ConnectionType != ConnectionType.Credential && ConnectionType != ConnectionType.DataEntry && ConnectionType != ConnectionType.Contact && ConnectionType != ConnectionType.Document;

        [XmlIgnore]
        public bool IsRoot => ConnectionType == ConnectionType.RootConnection;

        [XmlIgnore]
        public bool IsConnection => ConnectionType != ConnectionType.Group;

        public void AddChild(Connection child)
        {
            child.Parent = this;
            if (!Children.Contains(child))
            {
                Children = Children.Concat(new[] { child }).ToArray();
            }
        }

        public void Initialize()
        {
            if (ID == Guid.Empty)
            {
                ID = Guid.NewGuid();
            }

            foreach (var child in Children)
            {
                child.Parent = this;
            }
        }

        public Connection Clone(bool cloneSubConnections)
        {
            return Clone(cloneSubConnections, true);
        }

        public Connection Clone(bool cloneSubConnections, bool keepID)
        {
            var serializer = new XmlSerializer(typeof(Connection));
            Connection clone;
            using (var writer = new StringWriter())
            {
                serializer.Serialize(writer, this);
                using (var reader = new StringReader(writer.ToString()))
                {
                    clone = (Connection)serializer.Deserialize(reader);
                }
            }

            clone.Parent = Parent;
            clone.EmbeddedDataInfo = EmbeddedDataInfo;
            clone.ClearTextPassword = ClearTextPassword;
            clone.OldPassword = OldPassword;
            if (!cloneSubConnections)
            {
                clone.Children = new Connection[0];
            }

            if (!keepID)
            {
                clone.ID = Guid.NewGuid();
            }

            clone.Initialize();
            return clone;
        }

        /// <summary>
        /// A deep copy of the entry that keeps its ID and its children's (callers that need new ones reset them).
        /// </summary>
        public Connection Copy(ConnectionCopyParameters parameters)
        {
            var copy = Clone(true, true);
            if (parameters != null && parameters.ResetGroupName)
            {
                copy.Group = null;
            }

            return copy;
        }

        public IsOnlineParameter ToIsOnlineParameter()
        {
            var port = ConnectionTypeManager.GetHostPort(this);
            return new IsOnlineParameter
            {
                Host = ConnectionTypeManager.GetHost(this),
                Port = port,
                Method = port > 0 ? PingConnectionMethod.ScanPort : PingConnectionMethod.Ping,
                PacketCount = 1
            };
        }

        public CredentialsConnection GetOverrideCredential(OverrideMode mode)
        {
            return Credentials;
        }

        public bool HasPasswordOverride(OverrideMode mode)
        {
            return false;
        }

        public void ApplyOverrideCredential(OverrideMode mode, bool apply)
        {
            OverrideManager.ApplyConnectionOverride(this, OverrideMode.LocalThenGlobal, apply);
        }

        public void ApplyCredential(string credentialConnectionID, CredentialRepositoryDestination destination, string privateVaultSearchString, CredentialResolveMode resolveMode)
        {
            CredentialManager.ApplyCredential(this, credentialConnectionID, destination, privateVaultSearchString, resolveMode);
        }

        public void ApplyExistingGateway(string gatewayID)
        {
            VPN.ExistingGatewayID = gatewayID;
        }

        public void Dispose()
        {
            Parent = null;
            EmbeddedDataInfo = null;
        }

        public string CredentialPrivateVaultSearchString { get; set; }

        public string CredentialDynamicValue { get; set; }

        public string CredentialDynamicDescription { get; set; }

        public string CredentialConnectionGroup { get; set; }

        public void ClearCredential()
        {
            Credentials = new CredentialsConnection { CredentialType = Credentials.CredentialType, ConnectionSubType = Credentials.ConnectionSubType };
            HostUserName = string.Empty;
            HostDomain = string.Empty;
            HostPassword = string.Empty;
        }

        public const string CREDENTIAL_ID_ATTACHED = "{00000000-0000-0000-0000-000000000001}";

        public const string CREDENTIAL_ID_MY_PERSONAL_CREDENTIAL = "{00000000-0000-0000-0000-000000000002}";

        public const string CREDENTIAL_ID_PERSONAL_CREDENTIAL = "{00000000-0000-0000-0000-000000000003}";

        public const string CREDENTIAL_ID_NONE = "{00000000-0000-0000-0000-000000000004}";

        public const string CREDENTIAL_ID_INHERITED = "{00000000-0000-0000-0000-000000000005}";

        public const string CREDENTIAL_ID_PARENT = "{00000000-0000-0000-0000-000000000006}";

        public const string CREDENTIAL_ID_PRIVATE_VAULT = "{00000000-0000-0000-0000-000000000007}";

        public static bool IsStaticCredentialID(string credentialConnectionID)
        {
            switch (credentialConnectionID)
            {
                case CREDENTIAL_ID_ATTACHED:
                case CREDENTIAL_ID_MY_PERSONAL_CREDENTIAL:
                case CREDENTIAL_ID_PERSONAL_CREDENTIAL:
                case CREDENTIAL_ID_NONE:
                case CREDENTIAL_ID_INHERITED:
                case CREDENTIAL_ID_PARENT:
                case CREDENTIAL_ID_PRIVATE_VAULT:
                    return true;
                default:
                    return false;
            }
        }

        public RootConnection Root { get; set; } = new RootConnection();

        public bool IsMultiGroup => Groups.Length > 1;

        public bool IsAvailableInPasswordVault { get; set; }

        public PrivateVaultGlobalAvailability PrivateVaultGlobalAvailability { get; set; } = PrivateVaultGlobalAvailability.Default;

        public bool IsTemplate { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public SerializationMode SerializationMode { get; set; }

        public string GetPasswordConnectionField(bool decrypt)
        {
            return Managers.SecurityManager.GetConnectionPassword(this, decrypt);
        }

        [System.Xml.Serialization.XmlIgnore]
        public string ConnectionTypeName => ConnectionType.ToString();

        public bool IsSecureGroup => ConnectionType == ConnectionType.Group && !string.IsNullOrEmpty(SecurityGroup) && SecurityGroup != Guid.Empty.ToString();

        public string HostWithPort
        {
            get
            {
                var descriptor = Managers.ConnectionTypeManager.Find(this);
                return descriptor != null ? descriptor.GetHostWithPort(this) : Host;
            }
            set
            {
                var descriptor = Managers.ConnectionTypeManager.Find(this);
                if (descriptor != null)
                {
                    descriptor.SetHostWithPort(this, value);
                }
                else
                {
                    Host = value;
                }
            }
        }

        public string QuickConnectValue { get; set; }

        public string TabTitle { get; set; }

        public string WebBrowserUrl { get; set; }

        /// <summary>
        /// The settings of the entry's type; an entry holds them itself.
        /// </summary>
        public Connection this[ConnectionType connectionType] => this;

        [System.Xml.Serialization.XmlIgnore]
        public Connection CredentialConnection => this;

        [System.Xml.Serialization.XmlIgnore]
        public string GenericUserName => HostUserName;

        [System.Xml.Serialization.XmlIgnore]
        public string HostExpanded => Host;

        public static Connection CreateRoot()
        {
            return new Connection { ConnectionType = ConnectionType.RootConnection };
        }

        public string WakeOnLANBroadcastIPAddress { get; set; }

        public int WakeOnLANPort { get; set; }
        public string TemplateName { get; set; }

        public bool LocalTemplate { get; set; }

        public string TemplateSecurityGroup { get; set; }

        public string TemplateSourceID { get; set; }

        public string Description { get; set; }

        public string DescriptionRtf { get; set; }

        public string DescriptionUrl { get; set; }

        public byte[] Image { get; set; }

        public Connection Clone()
        {
            return Clone(true);
        }

        public Connection Copy()
        {
            return Copy(null);
        }

        public static void ResetID(Connection connection)
        {
            connection.ID = Guid.NewGuid();
        }

        public bool IncludeInFavorite { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public bool IsShortcut { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public bool IsShortcutRoot { get; set; }

        public void ClearFavoriteStatus()
        {
            Managers.OptionManager.OptionExtension.UserFavorites.Remove(ID);
        }

        public AuthentificationLevel AuthentificationLevel { get; set; }

        public bool AutoReconnection { get; set; } = true;

        public bool Console { get; set; }

        public bool DisableBitmapCache { get; set; }

        public bool DisableCursorSetting { get; set; }

        public bool DisableFullWindowDrag { get; set; }

        public bool DisableMenuAnims { get; set; }

        public bool DisableThemes { get; set; }

        public bool DisableWallpaper { get; set; }

        public bool FontSmoothing { get; set; }

        public KeyboardHook KeyboardHook { get; set; }

        public ScreenColor ScreenColor { get; set; }

        public ScreenSize ScreenSize { get; set; }

        public SoundHook SoundHook { get; set; }

        public bool UsesClipboard { get; set; } = true;

        public bool UsesDevices { get; set; }

        public bool UsesHardDrives { get; set; }

        public bool UsesPrinters { get; set; }

        public bool UsesSmartDevices { get; set; }

        public string ShellWorkingDirectory { get; set; }

        public string RDPFileName { get; set; }

        public string ImportSource { get; set; }

        public RunAsConnection RunAsConnection { get; set; } = new RunAsConnection();

        public void ClearPasswordHistory()
        {
            MetaInformation.PasswordHistory = new PasswordHistoryItem[0];
        }

        public DescriptionMode DescriptionMode { get; set; }

        public string DescriptionUrlFormatted => string.IsNullOrEmpty(DescriptionUrl) || DescriptionUrl.Contains("://") ? DescriptionUrl : "http://" + DescriptionUrl;

        public string ImageName { get; set; }

        public bool HasImage => Image != null && Image.Length > 0;

        public string ImageMD5 => HasImage ? Managers.EncryptionManager.CalculateMD5(Image) : string.Empty;

        public string ConnectionMasterSubType { get; set; }

        public bool IsExternalRepository => Guid.TryParse(RepositoryID, out var id) && id != Guid.Empty && id != Managers.ConnectionDefinitionManager.DefaultRepositoryID;

        public bool Undocked { get; set; }

        /// <summary>
        /// Adds a kind of information to the data entry.
        /// </summary>
        public void AddDataEntryKind(DataEntryConnectionType kind)
        {
            DataEntry.ConnectionTypes.Add(new DataEntryConnectionTypeInfo { DataEntryConnectionType = kind });
        }

        public CredentialInfo ResolveCredential(string credentialConnectionID, CredentialRepositoryDestination destination, CredentialResolveMode resolveMode)
        {
            return CredentialTypeManager.GetCredentialResolved(this, credentialConnectionID, destination, resolveMode);
        }

        public string OfflineOriginalData { get; set; }

        public bool ShouldSerializeOfflineAction()
        {
            return OfflineAction != OfflineAction.None;
        }

        /// <summary>
        /// The entry whose private key this entry uses.
        /// </summary>
        public string PrivateKeyConnectionID { get; set; }

        public PingConnectionMode PingConnectionMode { get; set; }

        /// <summary>
        /// The descriptor of the entry's type.
        /// </summary>
        public ConnectionTypeDescriptor GetConnectionTypeDescriptor()
        {
            return Managers.ConnectionTypeManager.Find(ConnectionType, ConnectionSubType);
        }

        public void ApplyOverride(BaseConnectionOverride connectionOverride, bool applyCredentials)
        {
            if (!applyCredentials || !connectionOverride.OverrideCredential)
            {
                return;
            }

            if (!string.IsNullOrEmpty(connectionOverride.CredentialConnectionID))
            {
                CredentialConnectionID = connectionOverride.CredentialConnectionID;
            }
            else if (!string.IsNullOrEmpty(connectionOverride.UserName))
            {
                CredentialConnectionID = string.Empty;
                HostUserName = connectionOverride.UserName;
                HostDomain = connectionOverride.Domain;
                HostPassword = connectionOverride.Password;
            }
        }

        public string StatusMessage { get; set; }

        public string StatusLockedBy { get; set; }

        /// <summary>
        /// The credential entry this entry takes its credentials from, when it names one that is loaded.
        /// </summary>
        public Connection GetCredentialEntryConnection()
        {
            Guid id;
            return Guid.TryParse(CredentialConnectionID, out id) ? ConnectionManager.FindConnection(id) : null;
        }

        public string RemoteAppName { get; set; }

        /// <summary>
        /// Whether this opened entry runs the given remote application (any entry matches when none is named).
        /// </summary>
        public bool IsRemoteApp(string remoteAppName)
        {
            return string.IsNullOrEmpty(remoteAppName) || string.Equals(RemoteAppName, remoteAppName, StringComparison.OrdinalIgnoreCase);
        }

        public bool DisableUserSpecificSettings { get; set; }

        public SyncConnection Sync { get; set; } = new SyncConnection();

        /// <summary>
        /// Where the entry came from when a synchronizer made it: the synchronizer entry's ID.
        /// </summary>
        public string CreationSource { get; set; }

        [XmlIgnore]
        public string NameExpanded => (Name ?? string.Empty).ExpandVariables();

        public void RemoveChild(Connection child)
        {
            Children = Children.Where(c => c != child).ToArray();
            if (child.Parent == this)
            {
                child.Parent = null;
            }
        }
    }
}
