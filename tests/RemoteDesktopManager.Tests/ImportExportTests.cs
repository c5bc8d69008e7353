using System;
using System.IO;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Start;
using Daldevel.Utils;
using Xunit;

namespace RemoteDesktopManager.Tests
{
    // Import and export of entries, HTML export and its report style sheet, RTF descriptions.
    [Collection("ConnectionManager")]
    public class ImportExportTests
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "rdm-imex-" + Guid.NewGuid().ToString("N"));

        public ImportExportTests()
        {
            Assert.Equal(0, Program.Run(new StringReader(string.Empty), new StringWriter()));
            CoreServices.Initialize();
            Directory.CreateDirectory(folder);
        }

        private XmlConnectionDataSource Select(string name, string answers = "")
        {
            ServiceContainer.Register(typeof(IUIService), new ConsoleUIService(new StringReader(answers), TextWriter.Null));
            var ds = new XmlConnectionDataSource { ID = Guid.NewGuid(), Name = name, FileName = Path.Combine(folder, name + ".xml") };
            OptionManager.Options.DataSourceList.Clear();
            OptionManager.Options.DataSourceList.Add(ds);
            ConnectionManager.DataSource = ds;
            Assert.True(ConnectionManager.RefreshConnections());
            return ds;
        }

        private static Connection Add(XmlConnectionDataSource ds, ConnectionType type, string name, string group, string host)
        {
            var entry = type == ConnectionType.Group ? ConnectionManager.CreateGroupConnection(name) : ConnectionManager.CreateConnectionInstance(type);
            entry.Name = name;
            entry.Group = group;
            if (host != null)
            {
                entry.Host = host;
                entry.HostUserName = "admin";
            }
            ConnectionManager.AddConnection(ds, entry);
            return entry;
        }

        [Theory]
        [InlineData(null, "")]
        [InlineData("m4ster", "m4ster\nm4ster\n")]
        public void EntriesExportedToAnRdmFileAreImportedIntoAnotherDataSource(string masterKey, string answers)
        {
            var source = Select("source");
            var office = Add(source, ConnectionType.Group, "Office", "Office", null);
            var server = Add(source, ConnectionType.RDPConfigured, "Server", "Office", "10.0.0.1");
            string file = Path.Combine(folder, "export.rdm");
            Kernel.ImportExportService.ExportToRDMFile(file, new[] { office, server }, true, true, false, masterKey?.ToSecureString());
            Assert.Equal(masterKey == null, File.ReadAllText(file).Contains("10.0.0.1"));

            var target = Select("target", answers);
            var result = ImportExportManager.ImportFromRDMFile("Imported", file);

            Assert.Equal(2, result.AddCount);
            var reloaded = new XmlConnectionDataSource { FileName = target.FileName }.GetConnections();
            var imported = reloaded.Single(c => c.ID == server.ID);
            Assert.Equal(new[] { "Imported\\Office", "10.0.0.1", "admin" }, new[] { imported.Group, imported.Host, imported.HostUserName });

            // a second import of the same entries skips them all
            Assert.Equal(2, ImportExportManager.ImportFromRDMFile(null, file, new ImportParameter { DuplicationAction = DuplicateAction.SkipAll }).IgnoreCount);
        }

        [Fact]
        public void AnExportWithoutCredentialsClearsTheRelatedCredentialEntryToo()
        {
            var source = Select("source");
            var admin = Add(source, ConnectionType.Credential, "Admin", null, null);
            admin.Credentials.Password = "s3cret";
            ConnectionManager.SaveConnection(source, admin);
            var server = Add(source, ConnectionType.RDPConfigured, "Server", null, "10.0.0.1");
            server.CredentialConnectionID = admin.ID.ToString();
            ConnectionManager.SaveConnection(source, server);
            string file = Path.Combine(folder, "export.rdm");
            Kernel.ImportExportService.ExportToRDMFile(file, new[] { server }, false, false, true);

            var target = Select("target");
            Assert.Equal(2, ImportExportManager.ImportFromRDMFile(null, file).AddCount);
            var imported = new XmlConnectionDataSource { FileName = target.FileName }.GetConnections().Single(c => c.ID == admin.ID);
            Assert.True(string.IsNullOrEmpty(imported.Credentials.Password));
        }

        [Fact]
        public void RdpFileSettingsAreReadIntoTheEntry()
        {
            string file = Path.Combine(folder, "server.rdp");
            File.WriteAllLines(file, new[]
            {
                "full address:s:fe80::1%eth0", "server port:i:3390", "username:s:bob", "domain:s:LAB", "desktopwidth:i:1024", "desktopheight:i:768",
                "session bpp:i:16", "bitmapcachepersistenable:i:1", "redirectclipboard:i:0", "audiomode:i:2", "gatewayhostname:s:gw.lab",
                "keyboardhook:i:1", "authentication level:i:2", "alternate full address:s:gw2.lab", "use redirection server name:i:1",
                "remoteapplicationprogram:s:C:\\apps\\tool.exe"
            });
            var entry = new Connection { ConnectionType = ConnectionType.RDPConfigured };

            Assert.True(ImportExportManager.ImportFromRDPFile(entry, file));
            Assert.Equal(new[] { "server.rdp", "fe80::1", "bob", "LAB", "gw.lab" }, new[] { entry.Name, entry.Host, entry.HostUserName, entry.HostDomain, entry.RDP.GatewayHostname });
            Assert.Equal(3390, entry.HostPort);
            Assert.Equal(ScreenSize.XGA, entry.ScreenSize);
            Assert.Equal(ScreenColor.C16Bits, entry.ScreenColor);
            Assert.False(entry.DisableBitmapCache);
            Assert.False(entry.UsesClipboard);
            Assert.Equal(SoundHook.DoNotPlay, entry.SoundHook);
            Assert.Equal(new[] { "gw2.lab", "C:\\apps\\tool.exe" }, new[] { entry.RDP.AlternateFullAddress, entry.RDP.RemoteApplicationProgram });
            Assert.True(entry.RDP.UseRedirectionServerName);

            // the remote desktop client writes the settings back with the values the file had
            Assert.Equal(new[] { 2, 1, 16 }, new[] { Client.ClientDefinition.ConvertEnum(entry.SoundHook), Client.ClientDefinition.ConvertEnum(entry.KeyboardHook), Client.ClientDefinition.ConvertScreenColor(entry.ScreenColor) });
            Assert.Equal(2u, Client.ClientDefinition.ConvertAuthenticationLevelToValue(entry.AuthentificationLevel));
        }

        [Fact]
        public void HtmlExportListsEveryEntryWithItsHostAndFolder()
        {
            var ds = Select("html");
            var server = Add(ds, ConnectionType.RDPConfigured, "Server 1", "Office", "10.0.0.1");
            var router = Add(ds, ConnectionType.SSHShell, "Router", "Lab\\Net", "10.0.0.2");

            string html = Kernel.HtmlExportService.Export(new[] { server, router }.ToList(), "Inventory", new HtmlExportParameters { AllowUnencryptedPassword = true });

            Assert.Contains("<title>Inventory</title>", html);
            Assert.Contains(">Server 1<", html);
            Assert.Contains(">10.0.0.1<", html);
            Assert.Contains(">10.0.0.2<", html);
            Assert.Contains(">Lab\\Net<", html);
            Assert.Contains(ManifestManager.GetText("RemoteDesktopManager.css"), html);
        }

        [Fact]
        public void DataSourceDefinitionIsExportedAndImported()
        {
            string file = Path.Combine(folder, "datasource.xml");
            Kernel.ImportExportService.ExportDataSource(file, new XmlConnectionDataSource { Name = "Shared", FileName = "/srv/shared.xml" });

            var imported = (XmlConnectionDataSource)Kernel.ImportExportService.ImportDataSource(file).Single();
            Assert.Equal(new[] { "Shared", "/srv/shared.xml" }, new[] { imported.Name, imported.FileName });
        }

        [Fact]
        public void AttachmentsAreAddedReadAndDeletedOnTheDataSource()
        {
            var ds = new SQLiteConnectionDataSource { ID = Guid.NewGuid(), Name = "Local", DatabasePath = Path.Combine(folder, "entries.db") };
            OptionManager.Options.DataSourceList.Clear();
            OptionManager.Options.DataSourceList.Add(ds);
            ConnectionManager.DataSource = ds;
            Assert.True(DataSourceManager.UpgradeDatabase());
            Assert.True(ConnectionManager.RefreshConnections());
            var entry = ConnectionManager.CreateConnectionInstance(ConnectionType.RDPConfigured);
            entry.Name = "Server";
            ConnectionManager.AddConnection(ds, entry);
            string file = Path.Combine(folder, "rack.pdf");
            File.WriteAllText(file, "rack 4");

            var added = AttachmentManager.AddAttachment(entry, file);
            Assert.Equal(DocumentConnectionType.PDF, added.Document.DocumentType);

            var listed = AttachmentManager.GetAttachments(entry).Single();
            Assert.Equal("rack.pdf", listed.Title);
            string copy = Path.Combine(folder, "copy.pdf");
            AttachmentManager.SaveToFile(listed, copy, false);
            Assert.Equal("rack 4", File.ReadAllText(copy));

            ds.Attachment.DeleteAttachment(listed);
            Assert.Empty(AttachmentManager.GetAttachments(entry));
        }

        private static byte[] Png(int size)
        {
            var header = new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52, 0, 0, 0, (byte)size, 0, 0, 0, (byte)size, 8, 6, 0, 0, 0 };
            return header;
        }

        [Fact]
        public void BuiltInCustomAndEmbeddedImagesAreListedAndLoaded()
        {
            Assert.Equal("RDPLarge", Kernel.ImageService.GetDefaultLargeImage(ConnectionType.RDPConfigured, null).Name);

            Daldevel.Utils.Android.ApplicationUtils.SetCurrentActivity(new Android.Support.V4.App.FragmentActivity());
            var samples = global::Services.Android.Managers.CustomImageManager.GetCustomLargesImages();
            Daldevel.Utils.Android.ApplicationUtils.SetCurrentActivity(null);
            Assert.Equal("SampleServerLarge", samples.Single(set => set.ImageName == "SampleServer").LargeImage.Name);
            Assert.Equal("SampleServerSmall", global::Services.Android.Managers.CustomImageManager.LoadCustomSmallImage("SampleServer").Name);
            Assert.Equal("RDPLarge", global::Services.Android.Managers.CustomImageManager.LoadCustomLargeImage("SYS_RDP").Name);

            var entries = new[] { 16, 32 }.Select(size => new Connection { ID = Guid.NewGuid(), Name = "Icon" + size, Image = Png(size) }).ToArray();
            int before = Kernel.ImageService.SmallImageList.Images.Count;
            ImageManager.LoadConnectionImagesAddHoc(entries);
            Assert.Equal(before + 2, Kernel.ImageService.SmallImageList.Images.Count);
            Assert.Equal(32, ((Core.Graphics.IBitmapWrapper)Kernel.ImageService.GetLargeImage(entries[1])).Width);
        }

        [Fact]
        public void RtfDescriptionBecomesTextAndHtml()
        {
            const string rtf = @"{\rtf1\ansi{\fonttbl{\f0 Arial;}}\pard Hello \b World\b0\par Caf\'e9 \i 5 \u8364?\i0  <x>\par}";

            Assert.Equal("Hello World\r\nCafé 5 € <x>\r\n", Kernel.RtfHelperService.ToText(rtf));
            Assert.Equal("Hello <strong>World</strong><br/>Caf&#233; <em>5 &#8364;</em> &lt;x&gt;<br/>", Kernel.RtfHelperService.ToHtml(rtf));
        }

        [Theory]
        [InlineData(@"plain text")]
        [InlineData(@"{\rtf1 unclosed")]
        public void TextThatIsNotRtfIsKeptAsTextAndGivesNoHtml(string value)
        {
            Assert.Equal(value, Kernel.RtfHelperService.ToText(value));
            Assert.Equal(string.Empty, Kernel.RtfHelperService.ToHtml(value));
        }
    }
}
