using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using TeamPass;
using TeamPassManagement;
using Xunit;

namespace RemoteDesktopManager.Tests
{
    public class TeamPassTests : IDisposable
    {
        private const string Key = "k3y";
        private readonly TeamPassServer _server;

        public TeamPassTests()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _server = new TeamPassServer(port, Key);
            _server.Start();
            TeamPassHelper.Uri = $"http://127.0.0.1:{port}/";
            TeamPassHelper.ApiKey = Key;
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        [Fact]
        public async Task AddItem_InNestedFolder_ReadsBack()
        {
            var root = await TeamPassHelper.AddFolder("Servers", "0", "0", "0", "0");
            var sub = await TeamPassHelper.AddFolder("Linux", "0", root, "0", "0");
            // the record's base64 holds '+', which must reach the server escaped
            var id = await TeamPassHelper.AddItem("web", "pa>>~~ss", "desc", sub, "admin", "a@b.c", "http://h", new[] { "t1", "t2" }, false);
            Assert.NotEqual("", id);

            var item = (await TeamPassHelper.GetItemInformation(id)).Single();
            Assert.Equal(new[] { "web", "admin", "pa>>~~ss", sub, "Servers/Linux" }, new[] { item.Label, item.Login, item.Password, item.FolderID, item.Path });
            Assert.Equal(id, (await TeamPassHelper.GetItemsInFolder(sub)).Single().ID);
            var raw = await new HttpClient().GetStringAsync($"{TeamPassHelper.Uri}?api/index.php=read&item&apikey={Key}&json={id}");
            Assert.Contains("\"tags\":[\"t1\",\"t2\"]", raw);
        }

        [Fact]
        public async Task EditItem_ThenDeleteIt()
        {
            var folder = await TeamPassHelper.AddFolder("F", "0", "0", "0", "0");
            var id = await TeamPassHelper.AddItem("web", "old", "", folder, "admin", "", "", new string[0], false);
            var other = await TeamPassHelper.AddItem("db", "pw", "", folder, "sa", "", "", new string[0], false);

            Assert.Equal(id, await TeamPassHelper.EditItem(id, "web", "new", "", folder, "root", "", "", new string[0], true));
            var items = await TeamPassHelper.GetItemsInformation(new[] { id, other });
            Assert.Equal(new[] { "root:new", "sa:pw" }, items.Select(i => i.Login + ":" + i.Password).OrderBy(s => s));

            TeamPassHelper.DeleteItem(id);
            for (var i = 0; i < 100 && (await TeamPassHelper.GetItemInformation(id)).Count > 0; i++)
            {
                await Task.Delay(50);
            }
            Assert.Empty(await TeamPassHelper.GetItemInformation(id));
            Assert.Single(await TeamPassHelper.GetItemsInFolder(folder));
        }

        [Fact]
        public async Task Folders_ListEditInfoDelete()
        {
            Assert.Equal("user added", await TeamPassHelper.AddUser("bob", "Bob", "B", "pw", "b@c.d", "admin", true, new[] { "r1" }, false, false, false));
            Assert.Equal("", await TeamPassHelper.AddUser("bob", "Bob", "B", "pw", "b@c.d", "admin", true, null, false, false, false));
            var a = await TeamPassHelper.AddFolder("A", "0", "0", "0", "0");
            var b = await TeamPassHelper.AddFolder("B", "0", a, "0", "0");
            var c = await TeamPassHelper.AddFolder("C", "0", "0", "0", "0");

            var folders = await TeamPassHelper.GetFolders("bob");
            Assert.Equal(new[] { "A:1:R", "B:2:R", "C:1:R" }, folders.Select(f => f.Title + ":" + f.Level + ":" + f.AccessType));
            Assert.Equal("folder updated", await TeamPassHelper.EditFolder(b, "B2", "0", "30"));
            var info = await TeamPassHelper.GetFolderInformation(b);
            Assert.Equal(new[] { "B2", "30", a, "A/B2" }, new[] { info.Title, info.RenewalPeriod, info.ParentID, info.Path });

            Assert.Equal("folder deleted", await TeamPassHelper.DeleteTeamPassFolder(new[] { a, c }));
            Assert.Empty(await TeamPassHelper.GetFolders("bob"));
            Assert.Equal("", await TeamPassHelper.DeleteFolder(a));
        }

        [Fact]
        public async Task WrongApiKey_IsRefused()
        {
            var folder = await TeamPassHelper.AddFolder("F", "0", "0", "0", "0");
            var id = await TeamPassHelper.AddItem("web", "pw", "", folder, "admin", "", "", new string[0], false);
            TeamPassHelper.ApiKey = "wrong";

            Assert.Empty(await TeamPassHelper.GetItemInformation(id));
            Assert.Equal("", await TeamPassHelper.AddFolder("G", "0", "0", "0", "0"));
            Assert.Null(await TeamPassHelper.GetFolderInformation(folder));
        }
    }
}
