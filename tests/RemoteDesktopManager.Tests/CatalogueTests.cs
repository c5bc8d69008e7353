using System;
using System.IO;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Start;
using Xunit;

namespace RemoteDesktopManager.Tests
{
    // The entry-type catalogues, reached through the services the start registers.
    public class CatalogueTests
    {
        private static void Start()
        {
            Assert.Equal(0, Program.Run(new StringReader(string.Empty), new StringWriter()));
            CoreServices.Initialize();
        }

        [Fact]
        public void DocumentEntryOpensItsEmbeddedDocumentOrItsOwnFile()
        {
            Start();
            var documents = ServiceContainer.Resolve<IDocumentTypeService>();
            var entry = new Connection { ID = Guid.NewGuid(), ConnectionType = ConnectionType.Document };
            entry.Document.DocumentType = DocumentConnectionType.Plaintext;
            entry.Document.Filename = "notes.txt";
            entry.Document.Data = System.Text.Encoding.UTF8.GetBytes("hello");

            Assert.Equal("Text", documents.Find(entry).Name);
            Assert.Null(documents.Find(DocumentConnectionType.Plaintext, "other"));
            Assert.Equal(new[] { "*.txt", "*.log" }, documents.GetFilter(entry));

            string path = documents.PrepareDocument(entry);
            Assert.Equal("notes.txt", Path.GetFileName(path));
            Assert.Equal("hello", File.ReadAllText(path));

            File.WriteAllText(path, "changed");
            entry.Document.DocumentDataMode = DocumentDataMode.UseLocalFile;
            entry.Document.Filename = path;
            Assert.Equal(path, documents.PrepareDocument(entry));
            Assert.Equal("changed", documents.ExportDocumentToString(entry));
        }

        [Theory]
        [InlineData(ConnectionType.RDPConfigured, null, "Microsoft Remote Desktop (RDP)")]
        [InlineData(ConnectionType.SSHShell, "", "SSH Shell")]
        [InlineData(ConnectionType.RDPConfigured, "other", null)]
        public void EntryTypeIsFoundByTypeAndSubType(ConnectionType type, string subType, string name)
        {
            Start();
            Assert.Equal(name, Kernel.ConnectionTypeService.Find(type, subType)?.Name);
        }

        [Fact]
        public void BuiltInAddOnsAddTheirEntryTypesFoundByAddOnID()
        {
            Start();
            var addOns = Kernel.ConnectionTypeService.Descriptors.OfType<AddOnConnectionTypeDescriptor>().ToArray();
            Assert.Equal(9, addOns.Length);
            foreach (var addOn in addOns)
            {
                Assert.Same(addOn, Kernel.ConnectionTypeService.Find(ConnectionType.AddOn, addOn.SessionAddOn.AddOnID.ToString().ToUpperInvariant()));
            }
        }

        [Theory]
        [InlineData(ConnectionType.RDPConfigured, "srv01:3390", "srv01", 3390, "srv01:3390")]
        [InlineData(ConnectionType.RDPConfigured, "srv01:3389", "srv01", 3389, "srv01")]
        [InlineData(ConnectionType.SSHShell, "10.0.0.5", "10.0.0.5", 22, "10.0.0.5")]
        [InlineData(ConnectionType.Telnet, "router:2323", "router", 2323, "router:2323")]
        [InlineData(ConnectionType.WebBrowser, "https://intranet.example:8443/app", "intranet.example", 8443, "intranet.example:8443")]
        public void HostAndPortAreReadAndWrittenThroughTheEntryType(ConnectionType type, string hostWithPort, string host, int port, string readBack)
        {
            Start();
            var service = Kernel.ConnectionTypeService;
            var entry = new Connection { ConnectionType = type };
            service.SetHostWithPort(entry, hostWithPort);
            Assert.Equal(host, service.GetHost(entry));
            Assert.Equal(port, service.GetHostPort(entry));
            Assert.Equal(readBack, service.GetHostWithPort(entry));
        }

        [Theory]
        [InlineData(ConnectionType.RDPConfigured, GroupConnectionType.StandardFolder, true)]
        [InlineData(ConnectionType.SSHShell, GroupConnectionType.StandardFolder, true)]
        [InlineData(ConnectionType.Group, GroupConnectionType.Server, true)]
        [InlineData(ConnectionType.Contact, GroupConnectionType.StandardFolder, false)]
        public void CredentialsAreReadAndWrittenThroughTheEntryType(ConnectionType type, GroupConnectionType groupType, bool holdsCredentials)
        {
            Start();
            var service = Kernel.ConnectionTypeService;
            var entry = new Connection { ConnectionType = type };
            entry.GroupDetails.GroupType = groupType;
            service.SetHostUserName(entry, "admin");
            service.SetHostDomain(entry, "CORP");
            Assert.Equal(holdsCredentials, service.SetHostPassword(entry, "s3cret"));
            Assert.Equal(holdsCredentials ? "admin" : string.Empty, service.GetHostUserName(entry, false));
            Assert.Equal(holdsCredentials ? "CORP" : string.Empty, service.GetHostDomain(entry, false));
            Assert.Equal(holdsCredentials ? "s3cret" : string.Empty, service.GetHostPassword(entry, false));
        }

        [Theory]
        [InlineData(ConnectionType.RDPConfigured, typeof(ConnectionTypeDescriptor))]
        [InlineData(ConnectionType.Group, typeof(GroupConnectionTypeDescriptor))]
        [InlineData(ConnectionType.DataEntry, typeof(DataEntryConnectionTypeDescriptor))]
        [InlineData(ConnectionType.Document, typeof(DocumentTypeDescriptor))]
        [InlineData(ConnectionType.Contact, typeof(ContactTypeDescriptor))]
        public void EachEntryKindListsTheDescriptorsOfItsOwnCatalogue(ConnectionType type, Type descriptorType)
        {
            Start();
            var descriptors = ((ConnectionTypeService)Kernel.ConnectionTypeService).GetDescriptors(type);
            Assert.NotEmpty(descriptors);
            Assert.All(descriptors, d => Assert.IsAssignableFrom(descriptorType, d));
        }
    }
}
