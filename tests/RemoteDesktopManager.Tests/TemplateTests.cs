using System.IO;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Xunit;

namespace RemoteDesktopManager.Tests
{
    [Collection("ConnectionManager")]
    public class TemplateTests
    {
        private readonly StringWriter output = new StringWriter();

        public TemplateTests()
        {
            OpenTests.UseXmlDataSource(new StringReader(string.Empty), output);
        }

        private static Connection Template(string name, ConnectionType type, string host)
        {
            var template = ConnectionManager.CreateConnectionInstance(type);
            template.Name = name;
            template.TemplateName = name;
            template.Host = host;
            template.HostUserName = "admin";
            return template;
        }

        [Fact]
        public void EntriesAreMadeFromLocalAndSharedTemplates()
        {
            var local = Template("Local RDP", ConnectionType.RDPConfigured, "rdp.lan");
            var shared = Template("Shared SSH", ConnectionType.SSHShell, "ssh.lan");
            TemplateManager.AddLocalTemplate(local);
            TemplateManager.AddSharedTemplate(shared);

            Assert.Equal(new[] { "Local RDP", "Shared SSH" }, TemplateManager.Templates.Select(t => t.TemplateName).Where(n => n == "Local RDP" || n == "Shared SSH"));
            Assert.Same(local, TemplateManager.FindTemplateByName("Local RDP"));
            Assert.True(shared.SharedTemplate);
            Assert.Contains(ConnectionManager.DataSource.GetConnections(), c => c.ID == shared.ID && c.SharedTemplate);

            var entry = TemplateManager.CreateFromTemplate(shared.ID.ToString());
            Assert.NotEqual(shared.ID, entry.ID);
            Assert.False(entry.SharedTemplate);
            Assert.Equal(new object[] { ConnectionType.SSHShell, "ssh.lan", "admin" }, new object[] { entry.ConnectionType, entry.Host, entry.HostUserName });
            Assert.Null(TemplateManager.CreateFromTemplate(System.Guid.NewGuid().ToString()));
        }

        [Fact]
        public void TemplateSettingsAreAppliedToAnEntry()
        {
            var template = Template("Web", ConnectionType.WebBrowser, "$HOST$.corp");
            template.Description = "from the template";
            var source = ConnectionManager.CreateConnectionInstance(ConnectionType.RDPConfigured);
            source.Host = "intranet";
            source.HostUserName = "jane";
            source.Description = "the entry's";

            TemplateManager.ApplySpecificSettingsToTemplate(template, source, applyDescription: false);

            Assert.Equal(new[] { "intranet.corp", "jane", "from the template" }, new[] { template.Host, template.HostUserName, template.Description });
            Assert.Equal(source.ID, template.ID);
        }

        [Fact]
        public void FavoritesAreMarkedListedAndUnmarked()
        {
            var entry = Template("Server", ConnectionType.RDPConfigured, "srv.lan");
            var other = Template("Router", ConnectionType.SSHShell, "gw.lan");
            ConnectionManager.AddConnection(ConnectionManager.DataSource, entry);
            ConnectionManager.AddConnection(ConnectionManager.DataSource, other);
            var favorites = new Daldevel.RemoteDesktopManager.Services.FavoriteService();

            favorites.AddToFavorite(entry, "Servers");

            Assert.Equal(new[] { entry.ID }, favorites.GetFavorites(FavoriteView.Local).Select(c => c.ID));
            Assert.True(favorites.IsFavorite(entry, FavoriteView.Both));
            Assert.False(favorites.IsFavorite(other, FavoriteView.Both));
            Assert.Contains(entry.ID.ToString(), File.ReadAllText(FileManager.CurrentFavoriteFolderListFileName), System.StringComparison.OrdinalIgnoreCase);

            favorites.RemoveFromFavorite(entry);

            Assert.Empty(favorites.GetFavorites(FavoriteView.Local));
        }
    }
}
