using System;
using System.IO;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Start;
using Xunit;

namespace RemoteDesktopManager.Tests
{
    // The contact, data-entry, credential and second-factor catalogues and the support flags, through the services
    // the start registers.
    [Collection("ConnectionManager")]
    public class CredentialTests
    {
        private static void Start()
        {
            Assert.Equal(0, Program.Run(new StringReader(string.Empty), new StringWriter()));
            CoreServices.Initialize();
        }

        [Fact]
        public void CredentialsComeFromACredentialEntryTheFolderAboveOrTheEntryItself()
        {
            Start();
            var credentialTypes = ServiceContainer.Resolve<ICredentialTypeService>();
            var admin = new Connection { ID = Guid.NewGuid(), Name = "admin", ConnectionType = ConnectionType.Credential };
            admin.Credentials.UserName = "admin";
            admin.Credentials.Domain = "LAB";
            admin.Credentials.Password = "s3cret";
            admin.Credentials.CanUseInsecure = true;
            var folder = new Connection { ID = Guid.NewGuid(), Name = "Servers", Group = "Servers", ConnectionType = ConnectionType.Group, CredentialConnectionID = admin.ID.ToString() };
            var server = new Connection { ID = Guid.NewGuid(), Name = "srv1", Group = "Servers", ConnectionType = ConnectionType.RDPConfigured, CredentialConnectionID = Connection.CREDENTIAL_ID_INHERITED };
            var own = new Connection { ID = Guid.NewGuid(), Name = "srv2", ConnectionType = ConnectionType.RDPConfigured, CredentialConnectionID = Connection.CREDENTIAL_ID_ATTACHED };
            own.Credentials.UserName = "me";
            own.Credentials.Password = "mine";
            var dataSource = new XmlConnectionDataSource();
            OptionManager.Options.DataSourceList.Add(dataSource);
            ConnectionManager.DataSource = dataSource;
            var secret = new Connection { ID = Guid.NewGuid(), Name = "wifi", ConnectionType = ConnectionType.DataEntry };
            secret.DataEntry.ConnectionTypes.Add(new DataEntryConnectionTypeInfo(DataEntryConnectionType.Credential, null));
            secret.DataEntry.UserName = "guest";
            secret.DataEntry.Password = "wpa";
            ConnectionManager.BindConnections(ConnectionManager.DataSource, new[] { admin, folder, server, own, secret });

            CredentialInfo used = credentialTypes.GetCredentialResolved(folder, folder.CredentialConnectionID, CredentialRepositoryDestination.Host);
            Assert.Equal(new[] { "admin", "LAB", "s3cret" }, new[] { used.UserName, used.Domain, used.Password });

            CredentialInfo inherited = credentialTypes.GetCredentialResolved(server, server.CredentialConnectionID, CredentialRepositoryDestination.Host);
            Assert.Equal(new[] { "admin", "LAB", "s3cret" }, new[] { inherited.UserName, inherited.Domain, inherited.Password });
            Assert.True(inherited.CanUseInsecure);

            CredentialInfo self = credentialTypes.GetCredentialResolved(own, own.CredentialConnectionID, CredentialRepositoryDestination.Host);
            Assert.Equal(new[] { "me", "mine" }, new[] { self.UserName, self.Password });
            Assert.Equal("me", credentialTypes.ResolveCredentials(own.Credentials, own, CredentialRepositoryDestination.Host).UserName);

            CredentialInfo fromDataEntry = credentialTypes.GetCredentialResolved(own, secret.ID.ToString(), CredentialRepositoryDestination.Host);
            Assert.Equal(new[] { "guest", "wpa" }, new[] { fromDataEntry.UserName, fromDataEntry.Password });

            var card = new Connection { ID = Guid.NewGuid(), ConnectionType = ConnectionType.DataEntry };
            card.DataEntry.ConnectionTypes.Add(new DataEntryConnectionTypeInfo(DataEntryConnectionType.Credential, null));
            credentialTypes.PrepareCredentials(card, admin.ID.ToString(), CredentialRepositoryDestination.DataEntry);
            Assert.Equal(new[] { "admin", "LAB", "s3cret" }, new[] { card.DataEntry.UserName, card.DataEntry.Domain, card.DataEntry.Password });

            Assert.Null(credentialTypes.GetCredentialResolved(own, Guid.NewGuid().ToString(), CredentialRepositoryDestination.Host));
            own.Credentials.CredentialType = CredentialResolverConnectionType.LastPassCredentialResolver;
            Assert.Null(credentialTypes.ResolveCredentials(own.Credentials, own, CredentialRepositoryDestination.Host));
        }

        [Theory]
        [InlineData("lastpass")]
        [InlineData("passwordbox")]
        public void AnEntryLinkedToAVaultCredentialEntryGetsTheSelectedVaultAccount(string vendor)
        {
            Start();
            Environment.SetEnvironmentVariable("RDM_VAULT_STORE", VaultServiceTests.Home);
            VaultServiceTests.Store(vendor, "101", "102");
            var vault = new Connection { ID = Guid.NewGuid(), Name = "vault", ConnectionType = ConnectionType.Credential };
            if (vendor == "lastpass")
            {
                vault.Credentials.CredentialType = CredentialResolverConnectionType.LastPassCredentialResolver;
                vault.Credentials.LastPassAccountName = "ann";
                vault.Credentials.LastPassPassword = "pw";
            }
            else
            {
                vault.Credentials.CredentialType = CredentialResolverConnectionType.PasswordBoxCredentialResolver;
                vault.Credentials.PasswordBoxAccountName = "ann";
                vault.Credentials.PasswordBoxPassword = "pw";
            }

            var ssh = new Connection { ID = Guid.NewGuid(), Name = "box", ConnectionType = ConnectionType.SSHShell, CredentialConnectionID = vault.ID.ToString() };
            var dataSource = new XmlConnectionDataSource();
            OptionManager.Options.DataSourceList.Add(dataSource);
            ConnectionManager.DataSource = dataSource;
            ConnectionManager.BindConnections(dataSource, new[] { vault, ssh });
            var credentialTypes = ServiceContainer.Resolve<ICredentialTypeService>();

            // the vault account is picked by its id; one that is not in the vault resolves nothing
            ServiceContainer.Register(typeof(IUIService), new ConsoleUIService(new StringReader("101\n103\n"), TextWriter.Null));
            CredentialInfo info = credentialTypes.GetCredentialResolved(ssh, ssh.CredentialConnectionID, CredentialRepositoryDestination.Host);
            Assert.Equal(new[] { "admin", "r0uter" }, new[] { info.UserName, info.Password });
            Assert.Null(credentialTypes.GetCredentialResolved(ssh, ssh.CredentialConnectionID, CredentialRepositoryDestination.Host));
            LastPassManager.ClearAll();
            PasswordBoxManager.ClearAll();
        }

        [Fact]
        public void DataEntryCatalogueReadsAnEntrysHostAndCredentialsAndMakesEntriesFromTemplates()
        {
            Start();
            var dataEntries = ServiceContainer.Resolve<IDataEntryConnectionTypeService>();
            var login = new Connection { ID = Guid.NewGuid(), ConnectionType = ConnectionType.DataEntry };
            login.DataEntry.ConnectionTypes.Add(new DataEntryConnectionTypeInfo(DataEntryConnectionType.Credential, null));
            login.DataEntry.UserName = "guest";
            login.DataEntry.Password = "wpa";

            Assert.IsType<DataEntryCredentialConnectionTypeDescriptor>(dataEntries.Find(DataEntryConnectionType.Credential, null));
            Assert.Equal("XTCredential", dataEntries.GetTypeID(DataEntryConnectionType.Credential, null));
            Assert.Equal(new[] { "guest", "wpa", string.Empty }, new[] { dataEntries.GetHostUserName(login), dataEntries.GetHostPassword(login), dataEntries.GetHost(login) });
            Assert.Equal(new[] { "User name", "Password" }, dataEntries.GetEnabledClipboardCustomAction(login).Select(a => a.Name));

            DataEntryTemplate template = dataEntries.Templates.First(t => t.Name == "Salesforce");
            Connection web = dataEntries.CreateConnection(template);
            web.DataEntry.WebUserName = "sales";
            Assert.Equal(new[] { "Salesforce", "https://login.salesforce.com/", "sales" }, new[] { web.Name, dataEntries.GetHost(web), dataEntries.GetHostUserName(web) });
            Assert.Equal(new[] { "User name" }, dataEntries.GetEnabledClipboardCustomAction(web).Select(a => a.Name));
        }

        [Fact]
        public void ContactCatalogueFindsTheDescriptorOfAnEntryFromItsContactFields()
        {
            Start();
            var contacts = ServiceContainer.Resolve<IContactTypeService>();
            var entry = new Connection { ID = Guid.NewGuid(), ConnectionType = ConnectionType.Contact };
            entry.MetaInformation.ContactType = ContactConnectionType.Personal;

            Assert.Equal(7, contacts.Descriptors.Length);
            Assert.IsType<ContactTypeFamillyDescriptor>(ContactTypeManager.Find(entry));
            Assert.IsType<ContactTypeFamillyDescriptor>(contacts.Find(ContactConnectionType.Personal, null));
            Assert.Null(contacts.Find(ContactConnectionType.Personal, "other"));
            Assert.Equal("NONENone", contacts.GetTypeID(ContactConnectionType.None, "x"));
            Assert.Equal("Personalx", contacts.GetTypeID(ContactConnectionType.Personal, "x"));

            Assert.False(ContactTypeManager.IsContactConnectionSupported(entry));
            entry.MetaInformation.ContactType = ContactConnectionType.None;
            Assert.True(ContactTypeManager.IsContactConnectionSupported(entry));
            entry.ConnectionType = ConnectionType.Group;
            Assert.Null(ContactTypeManager.Find(entry));
        }

        [Theory]
        [InlineData(typeof(DataEntryWebConnectionTypeDescriptor), true)]
        [InlineData(typeof(DataEntryCreditCardConnectionTypeDescriptor), true)]
        [InlineData(typeof(DataEntryCredentialConnectionTypeDescriptor), false)]
        [InlineData(typeof(KeePassCredentialResolverConnectionTypeDescriptor), true)]
        [InlineData(typeof(PasswordVaultManagerCredentialResolverConnectionTypeDescriptor), false)]
        public void SupportServiceTellsWhichTypesCanBeAddedAndUsedHere(Type descriptorType, bool supported)
        {
            Start();
            var descriptor = (IConnectionTypeDescriptor)Activator.CreateInstance(descriptorType);

            Assert.Equal(supported, Kernel.SupportService.IsSupported(descriptor));
            Assert.Equal(supported, Kernel.SupportService.IsAddSupport(descriptor));
            Assert.False(Kernel.SupportService.IsSubTypeSupported("any"));
        }

        [Theory]
        [InlineData(typeof(CitrixConnectionTypeDescriptor), true, true, true)]
        [InlineData(typeof(RDPConnectionTypeDescriptor), false, false, false)]
        [InlineData(typeof(DataEntryCreditCardConnectionTypeDescriptor), true, true, false)]
        [InlineData(typeof(DataEntryWifiConnectionTypeDescriptor), false, false, false)]
        [InlineData(typeof(ContactTypeFamillyDescriptor), true, true, false)]
        [InlineData(typeof(PasswordListResolverConnectionTypeDescriptor), false, false, false)]
        public void SupportHelperTellsWhichTypesAreSupportedEditableAndOpenableHere(Type descriptorType, bool supported, bool editable, bool openable)
        {
            var descriptor = (IConnectionTypeDescriptor)Activator.CreateInstance(descriptorType);

            Assert.Equal(supported, global::RemoteDesktopManager.SupportHelper.IsSupported(descriptor));
            Assert.Equal(editable, global::RemoteDesktopManager.SupportHelper.SupportEdit(descriptor));
            Assert.Equal(openable, global::RemoteDesktopManager.SupportHelper.SupportOpen(descriptor));
        }

        [Theory]
        [InlineData(TwoFactorAuthenticationType.None, false, true)]
        [InlineData(TwoFactorAuthenticationType.Yubikey, false, true)]
        [InlineData(TwoFactorAuthenticationType.GoogleAuthenticator, true, true)]
        [InlineData(TwoFactorAuthenticationType.Sms, true, false)]
        public void TwoFactorCompatibleWithDataSource(TwoFactorAuthenticationType type, bool configured, bool expected)
        {
            var info = new TwoFactorInfo { AuthenticationType = type, IsConfigured = configured };

            Assert.Equal(expected, TwoFactorManager.IsCompatibleWithDataSource(info, null));
            Assert.False(TwoFactorManager.IsCompatibleWithDataSource(null, null));
            Assert.Same(TwoFactorManager.YubikeyDescriptor, TwoFactorManager.FindDescriptor("Yubikey"));
        }
    }
}
