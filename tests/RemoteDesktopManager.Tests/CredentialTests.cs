using System;
using System.IO;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Start;
using Xunit;

namespace RemoteDesktopManager.Tests
{
    // The contact, data-entry, credential and second-factor catalogues and the support flags, through the services
    // the start registers.
    public class CredentialTests
    {
        private static void Start()
        {
            Assert.Equal(0, Program.Run(new StringReader(string.Empty), new StringWriter()));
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
