// Stands in for the team server ("RDMS" web API): login (RSA-wrapped AES session key, or the legacy 3DES
// password), repositories, entries with history, locks and check-out, attachments, logs, handbook pages, to-dos,
// users and groups, 2FA data, remote commands, browser credentials and the data-source settings, kept in memory and,
// given a storage folder, in its state.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TeamServer
{
    public class TeamServer : IDisposable
    {
        private const int OK = 0, AccessDenied = 1, Error = 2;
        private const string LegacyPassPhrase = "PuCU5sDXSACGrCNdGcvnPduEKZwyNxba";
        public const string DefaultRepositoryID = "00000000-0000-0000-0000-000000000001";

        private readonly HttpListener _listener = new HttpListener();
        private readonly RSACryptoServiceProvider _rsa = new RSACryptoServiceProvider(2048);
        private readonly List<(string Verb, Regex Pattern, Func<Call, object> Handler, bool Open)> _routes = new List<(string, Regex, Func<Call, object>, bool)>();
        private readonly object _lock = new object();
        private Thread _thread;
        private long _version;

        private readonly Dictionary<string, Session> _sessions = new Dictionary<string, Session>();
        private readonly Dictionary<string, string> _passwords = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, JObject> _users = new Dictionary<string, JObject>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<Guid, byte[]> _twoFactor = new Dictionary<Guid, byte[]>();
        private readonly Dictionary<Guid, JObject> _repositories = new Dictionary<Guid, JObject>();
        private readonly Dictionary<Guid, JObject> _entries = new Dictionary<Guid, JObject>();
        private readonly List<JObject> _history = new List<JObject>();
        private readonly Dictionary<Guid, JObject> _locks = new Dictionary<Guid, JObject>();
        private readonly Dictionary<Guid, JObject> _checkOuts = new Dictionary<Guid, JObject>();
        private readonly Dictionary<Guid, JObject> _attachments = new Dictionary<Guid, JObject>();
        private readonly Dictionary<Guid, byte[]> _documents = new Dictionary<Guid, byte[]>();
        private readonly List<JObject> _logs = new List<JObject>();
        private readonly Dictionary<Guid, JObject> _pages = new Dictionary<Guid, JObject>();
        private readonly List<JObject> _pageHistory = new List<JObject>();
        private readonly Dictionary<Guid, JObject> _todos = new Dictionary<Guid, JObject>();
        private readonly Dictionary<string, JObject> _roamingSettings = new Dictionary<string, JObject>();
        private readonly Dictionary<string, JObject> _privateVaults = new Dictionary<string, JObject>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<Guid, JObject> _groups = new Dictionary<Guid, JObject>();
        private readonly Dictionary<Guid, JObject> _subscriptions = new Dictionary<Guid, JObject>();
        private readonly JObject _settings = new JObject();
        private readonly string _stateFile;

        public TeamServer(int port, string userName, string password, string storageFolder = null)
        {
            Port = port;
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            AddUser(userName, password, true);
            var id = new Guid(DefaultRepositoryID);
            _repositories[id] = new JObject { ["ID"] = id, ["Name"] = "Default" };
            MapRoutes();
            if (storageFolder != null)
            {
                Directory.CreateDirectory(storageFolder);
                _stateFile = Path.Combine(storageFolder, "state.json");
                if (File.Exists(_stateFile))
                {
                    var state = JObject.Parse(File.ReadAllText(_stateFile));
                    _version = (long)state["Version"];
                    _settings.Merge(state["Settings"]);
                    foreach (var kept in Kept())
                    {
                        JsonConvert.PopulateObject(state[kept.Key].ToString(), kept.Value);
                    }
                }
            }
        }

        public int Port { get; }

        /// <summary>When false, Information gives no public key and clients log in with the legacy 3DES password.</summary>
        public bool PublishPublicKey { get; set; } = true;

        /// <summary>The database version the GetConfig page reports.</summary>
        public int DatabaseVersion { get; set; } = 400;

        /// <summary>The server's product version, as the information answer gives it.</summary>
        public string Version { get; set; } = "2020.1.0.0";

        /// <summary>The port of the SMTP server on 127.0.0.1 that e-mail notifications go to; 0 sends none.</summary>
        public int SmtpPort { get; set; }

        public void Start()
        {
            _listener.Start();
            _thread = new Thread(Listen) { IsBackground = true };
            _thread.Start();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                var request = context.Request;
                var path = request.RawUrl.TrimStart('/');
                if (path.StartsWith("api/", StringComparison.Ordinal))
                {
                    path = path.Substring(4);
                }

                byte[] body;
                using (var memory = new MemoryStream())
                {
                    request.InputStream.CopyTo(memory);
                    body = memory.ToArray();
                }

                object answer;
                lock (_lock)
                {
                    answer = Dispatch(request.HttpMethod, path, body, request.Headers["TokenId"]);
                    if (_stateFile != null && request.HttpMethod != "GET")
                    {
                        var state = new JObject { ["Version"] = _version, ["Settings"] = _settings };
                        foreach (var kept in Kept())
                        {
                            state[kept.Key] = JToken.FromObject(kept.Value);
                        }

                        File.WriteAllText(_stateFile, state.ToString());
                    }
                }

                var bytes = answer as byte[] ?? Encoding.UTF8.GetBytes(answer is XDocument xml ? xml.Declaration + xml.ToString() : JsonConvert.SerializeObject(answer));
                response.ContentType = answer is byte[] ? "application/octet-stream" : answer is XDocument ? "text/xml" : "application/json";
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            catch (HttpStatusException e)
            {
                response.StatusCode = (int)e.Status;
                response.StatusDescription = e.Message;
            }
            catch (Exception e)
            {
                response.StatusCode = 500;
                Console.Error.WriteLine(e);
            }

            response.Close();
        }

        private object Dispatch(string verb, string path, byte[] body, string token)
        {
            var bare = path.Split('?')[0];
            if (bare.IndexOf("licen", StringComparison.OrdinalIgnoreCase) >= 0 || bare.IndexOf("registration", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return Refuse(AccessDenied, "No licence or registration is granted by this server.");
            }

            foreach (var route in _routes)
            {
                var match = route.Pattern.Match(path);
                if (route.Verb != verb || !match.Success)
                {
                    continue;
                }

                var call = new Call { Args = match.Groups.Cast<Group>().Skip(1).Select(g => Uri.UnescapeDataString(g.Value)).ToArray(), Raw = body };
                if (!route.Open)
                {
                    if (token == null || !_sessions.TryGetValue(token, out call.Session))
                    {
                        throw new HttpStatusException(HttpStatusCode.Unauthorized, "Not logged in");
                    }

                    call.Token = token;
                }

                return route.Handler(call);
            }

            throw new HttpStatusException(HttpStatusCode.NotFound, "No route " + verb + " " + path);
        }

        private void Map(string verb, string route, Func<Call, object> handler, bool open = false)
        {
            var pattern = Regex.Replace(Regex.Escape(route), @"\\\{\d\}", "([^/?&]*)");
            _routes.Add((verb, new Regex("^" + pattern + "$"), handler, open));
        }

        private void MapRoutes()
        {
            // the server's address answers, as a data source's ping asks
            Map("GET", "", c => Info(Version), true);

            // session
            Map("GET", "RDMService.svc/GetConfig", c => new XDocument(new XDeclaration("1.0", "utf-8", null), new XElement("WebServerInfo",
                new XElement("DatabaseVersion", DatabaseVersion), new XElement("TwoFactorUsageType", "NA"), new XElement("WindowsAuthenticationEnabled", false), new XElement("ProxyEnabled", true))), true);
            Map("GET", "datasource/serverversions", c => Multi(new[] { BitConverter.GetBytes(_version) }));
            Map("GET", "authentication/information", c => Info(new JObject { ["PublicKey"] = PublicKey(), ["Version"] = Version }), true);
            Map("POST", "authentication/login", Login, true);
            Map("POST", "authentication/login/partial", Login, true);
            Map("POST", "authentication/loginext", Login, true);
            Map("POST", "authentication/loginext/partial", Login, true);
            Map("GET", "authentication/logout", c => { _sessions.Remove(c.Token); return Info(null); });
            Map("GET", "authentication/keepalive", c => Info(c.Session.UserName));
            Map("POST", "currentuser", c => Info(_users[c.Session.UserName]));
            // asked before the log-in: this server does not require the client's public address
            Map("GET", "datasource/forcepublicipvalidation", c => Info(false), true);

            // repositories
            Map("GET", "repository", c => Multi(_repositories.Values));
            Map("PUT", "repository", c => Save(_repositories, c.Body));

            // the user's roaming settings, one per user and cache id
            Map("PUT", "roamingsetting", c => { _roamingSettings[c.Session.UserName + "/" + (string)c.Body["CacheID"]] = c.Body; return Ok(); });
            Map("POST", "roamingsetting/@get", c => Info(_roamingSettings.TryGetValue(c.Session.UserName + "/" + (string)c.Body["CacheID"], out var setting) ? setting : null));
            // each user's private vault: its entries as the client sends them, and a cache id that moves with each save
            Map("GET", "datasource/personnalconnectioncacheid", c => Info(_privateVaults.TryGetValue(c.Session.UserName, out var vault) ? vault["CacheID"] : null));
            Map("GET", "datasource/personnalconnections", c => Info(_privateVaults.TryGetValue(c.Session.UserName, out var vault) ? vault["Content"] : null));
            Map("PUT", "datasource/personnalconnections", c => { _privateVaults[c.Session.UserName] = new JObject { ["CacheID"] = Guid.NewGuid().ToString(), ["Content"] = c.BodyToken }; return Ok(); });
            Map("GET", "repository/{0}", c => Info(Find(_repositories, c.Args[0])));
            Map("GET", "repository/{0}/name", c => Info((string)Find(_repositories, c.Args[0])["Name"]));
            Map("GET", "repository/{0}/isempty", c => Info(!_entries.Values.Any(e => (string)e["RepositoryID"] == c.Args[0])));
            Map("DELETE", "repository/{0}?newRepositoryId={1}", DeleteRepository);

            // entries
            Map("PUT", "connection", c => SaveEntry(c, c.Body));
            Map("PUT", "connections", c => c.BodyToken.Select(e => (JObject)SaveEntry(c, (JObject)e)).FirstOrDefault(r => (int)r["Result"] != OK) ?? Ok());
            Map("DELETE", "connection/{0}", DeleteEntry);
            Map("POST", "datasource/@loaddata", LoadData);
            Map("POST", "datasource/configuration", LoadData);
            Map("GET", "datasource/connectioncacheidandversion/{0}?RepositoryId={1}", c => Info(AddCache(new JObject())));

            // the data-source settings, as the client saves them
            Map("PUT", "datasource/@loaddata", SaveSettings);
            Map("PUT", "datasource/configuration/@save", SaveSettings);
            Map("GET", "connection/{0}/history", c => Multi(_history.Where(h => (string)h["ConnectionID"] == c.Args[0]).Select(Public)));
            Map("GET", "connection/{0}/history/{1}", c => Info((string)(_history.FirstOrDefault(h => (string)h["ConnectionID"] == c.Args[0] && (string)h["ID"] == c.Args[1]) ?? throw NotFound())["Data"]));
            Map("GET", "datasource/historydeleted", c => Multi(_history.Where(h => (bool)h["Deleted"]).Select(Public)));

            // locks and check-out
            Map("POST", "connection/{0}/lockedit", c => Take(_locks, c, new JObject()));
            Map("GET", "connection/{0}/lockedit", c => Info(State(_locks, c.Args[0])));
            Map("PUT", "connection/{0}/releaselockedit", c => Release(_locks, c));
            Map("POST", "connection/checkout", c => Take(_checkOuts, c, c.Body));
            Map("GET", "connection/{0}/checkout", c => Info(State(_checkOuts, c.Args[0])));
            Map("PUT", "connection/{0}/checkin", c => Release(_checkOuts, c));

            // attachments
            Map("POST", "attachment", c => { c.Body["Owner"] = c.Session.UserName; return Save(_attachments, c.Body); });
            Map("GET", "connection/{0}/attachments", c => Multi(_attachments.Values.Where(a => (string)a["ConnectionID"] == c.Args[0] && Visible(a, c)).Select(Public)));
            Map("POST", "attachment/{0}/document", c => { var a = Attachment(c); _documents[(Guid)a["ID"]] = c.Session.Decrypt(c.Raw); return Ok(); });
            Map("GET", "attachment/{0}/document", c => { var a = Attachment(c); return c.Session.Encrypt(_documents.TryGetValue((Guid)a["ID"], out var d) ? d : throw NotFound()); });
            Map("DELETE", "attachment/{0}", c => { var a = Attachment(c); _attachments.Remove((Guid)a["ID"]); _documents.Remove((Guid)a["ID"]); return Ok(); });

            // logs
            Map("POST", "log", c => { c.Body["UserName"] = c.Session.UserName; _logs.Add(c.Body); return Ok(); });
            Map("PUT", "log", c => { var i = _logs.FindIndex(l => (string)l["ID"] == (string)c.Body["ID"]); if (i < 0) return Refuse(Error, "No such log entry"); c.Body["UserName"] = _logs[i]["UserName"]; _logs[i] = c.Body; return Ok(); });
            Map("POST", "log/@end", c => { var l = _logs.FirstOrDefault(e => (string)e["ID"] == (string)c.Body["ID"]) ?? throw NotFound(); l["EndDateTime"] = c.Body["EndDateTime"]; l["EndMessage"] = c.Body["Message"]; return Ok(); });
            Map("POST", "datasource/logentries", c => Multi(_logs.Where(l => c.Body["ConnectionID"].Type == JTokenType.Null || (string)l["ConnectionID"] == (string)c.Body["ConnectionID"])));
            Map("GET", "datasource/loggedusernames", c => Multi(_logs.Select(l => (string)l["UserName"]).Distinct()));

            // handbook pages
            Map("POST", "connection/wikipage", c => SavePage(c, true));
            Map("PUT", "connection/wikipage", c => SavePage(c, false));
            Map("GET", "connection/{0}/wikipage/{1}", c => Info(Pages(c).FirstOrDefault(p => (string)p["ID"] == c.Args[1]) ?? throw NotFound()));
            Map("GET", "connection/{0}/wikipages", c => Multi(Pages(c)));
            Map("GET", "connection/{0}/wikipagessummary", c => Multi(Pages(c).Select(p => new JObject { ["ID"] = p["ID"], ["Title"] = p["Title"] })));
            Map("GET", "connection/{0}/wikipagehistories", c => Multi(_pageHistory.Where(h => _pages.TryGetValue((Guid)h["PageID"], out var p) && (string)p["ConnectionID"] == c.Args[0])));
            Map("DELETE", "wikipage/{0}", c => _pages.Remove(Guid.Parse(c.Args[0])) ? Ok() : Refuse(Error, "No such page"));
            Map("DELETE", "wikipagehistory/{0}", c => _pageHistory.RemoveAll(h => (string)h["ID"] == c.Args[0]) > 0 ? Ok() : Refuse(Error, "No such page history"));

            // to-dos
            Map("POST", "todo", c => Save(_todos, c.Body));
            Map("POST", "todos", c => Multi(_todos.Values.Where(t => c.Body["ConnectionID"].Type == JTokenType.Null || (string)t["ConnectionID"] == (string)c.Body["ConnectionID"])));

            // users and groups
            Map("GET", "security/user", c => Multi(_users.Values));
            Map("GET", "security/user/{0}", c => Info(_users.Values.FirstOrDefault(u => (string)u["UserSecurity"]["ID"] == c.Args[0]) ?? throw NotFound()));
            Map("PUT", "security/user/@add", c => SaveUser(c, (JObject)c.Body, true));
            Map("PUT", "security/user", c => c.Body["UserEntity"].Select(u => SaveUser(c, (JObject)u, false)).FirstOrDefault(r => (int)r["Result"] != OK) ?? Ok());
            Map("GET", "datasource/groupinfos", c => Multi(_groups.Values));
            Map("PUT", "datasource/groupinfos", SaveGroup);
            Map("DELETE", "datasource/groupinfos/{0}", c => Admin(c) ?? (_groups.Remove(Guid.Parse(c.Args[0])) ? Ok() : Refuse(Error, "No such group")));

            // two-factor data, kept decrypted
            Map("PUT", "twofactor/info", c =>
            {
                var id = c.Body["UserSecurityEntityID"] == null ? (Guid)_users[c.Session.UserName]["UserSecurity"]["ID"] : (Guid)c.Body["UserSecurityEntityID"];
                if (id != (Guid)_users[c.Session.UserName]["UserSecurity"]["ID"] && Admin(c) != null) return Admin(c);
                _twoFactor[id] = c.Session.Decrypt(c.Body["EncryptedTwoFactorInfo"].ToObject<byte[]>());
                return Ok();
            });
            Map("GET", "twofactor/users/{0}", c => _twoFactor.TryGetValue(Guid.Parse(c.Args[0]), out var data) ? Info(c.Session.Encrypt(data)) : Refuse(Error, "No two-factor data"));

            // remote commands
            Map("GET", "command/definitions", c => Multi(Commands().Select(d => new JObject { ["Name"] = d.Key, ["Description"] = d.Value })));
            Map("GET", "command/definitions/{0}", c => Commands().TryGetValue(c.Args[0], out var d) ? Info(new JObject { ["Name"] = c.Args[0], ["Description"] = d }) : Refuse(Error, "No such command"));
            Map("POST", "command/{0}/execute", c => Info(Execute(c.Args[0], (string)c.Body["Argument"])));
            Map("POST", "command/batch", c => Info(new JObject { ["Results"] = new JArray(c.Body["Commands"].Select(i => Execute((string)i["Name"], (string)i["Argument"]))) }));

            // e-mail notifications: each user's subscriptions to entries added, edited or deleted (in the given folders)
            Map("GET", "subscription/{0}", c => Multi(_subscriptions.Values.Where(s => (string)s["UserID"] == c.Args[0])));
            Map("PUT", "subscription", c => Multi(c.Body["Subscriptions"].Select(s => SaveSubscription((JObject)s))));

            // browser extension
            Map("POST", "browserlinker", BrowserLinker);
            Map("GET", "webcredentials/{0}", WebCredentials);
        }

        private object Login(Call c)
        {
            var name = (string)c.Body["Name"];
            var parameters = (JObject)c.Body["Parameters"];
            var safePassword = (string)parameters["SafePassword"];
            var safeSessionKey = (string)parameters["SafeSessionKey"];
            byte[] key = null;
            string password;
            try
            {
                if (!String.IsNullOrEmpty(safeSessionKey))
                {
                    key = Session.FromHex(Encoding.ASCII.GetString(_rsa.Decrypt(Session.FromHex(safeSessionKey), false)));
                    password = safePassword == null ? null : Encoding.UTF8.GetString(Session.AesDecrypt(Session.FromHex(safePassword), key));
                }
                else
                {
                    using (var des = new TripleDESCryptoServiceProvider())
                    using (var md5 = MD5.Create())
                    {
                        des.Key = md5.ComputeHash(Encoding.ASCII.GetBytes(LegacyPassPhrase));
                        des.Mode = CipherMode.ECB;
                        var cipher = Convert.FromBase64String(safePassword ?? "");
                        password = Encoding.UTF8.GetString(des.CreateDecryptor().TransformFinalBlock(cipher, 0, cipher.Length));
                    }
                }
            }
            catch (CryptographicException)
            {
                return Refuse(AccessDenied, "Invalid credentials");
            }

            if (name == null || !_passwords.TryGetValue(name, out var expected) || expected != password)
            {
                return Refuse(AccessDenied, "Invalid user name or password");
            }

            var token = Guid.NewGuid().ToString("N");
            _sessions[token] = new Session((string)_users[name]["UserSecurity"]["Name"], key);
            return Info(new JObject { ["TokenId"] = token });
        }

        private JObject PublicKey()
        {
            if (!PublishPublicKey)
            {
                return null;
            }

            var parameters = _rsa.ExportParameters(false);
            return new JObject { ["Exponent"] = Session.ToHex(parameters.Exponent), ["Modulus"] = Session.ToHex(parameters.Modulus) };
        }

        private void AddUser(string name, string password, bool administrator)
        {
            _passwords[name] = password;
            _users[name] = new JObject
            {
                ["UserSecurity"] = new JObject { ["ID"] = Guid.NewGuid(), ["Name"] = name, ["IsAdministrator"] = administrator },
                ["UserAccount"] = new JObject { ["Password"] = null, ["Email"] = null },
            };
        }

        private JObject SaveUser(Call c, JObject user, bool add)
        {
            var denied = Admin(c);
            if (denied != null)
            {
                return denied;
            }

            var name = (string)user["UserSecurity"]?["Name"];
            if (String.IsNullOrEmpty(name) || add == _users.ContainsKey(name))
            {
                return Refuse(Error, add ? "The user exists or has no name" : "No such user");
            }

            var password = c.Session.Decrypt((string)user["UserAccount"]?["Password"]);
            if (add)
            {
                AddUser(name, password, (bool?)user["UserSecurity"]["IsAdministrator"] ?? false);
            }
            else if (!String.IsNullOrEmpty(password))
            {
                _passwords[name] = password;
            }

            var stored = _users[name];
            stored["UserSecurity"]["IsAdministrator"] = (bool?)user["UserSecurity"]["IsAdministrator"] ?? false;
            stored["UserAccount"]["Email"] = user["UserAccount"]?["Email"];
            return Ok();
        }

        private object SaveGroup(Call c)
        {
            var denied = Admin(c);
            if (denied != null)
            {
                return denied;
            }

            var group = (JObject)c.Body["CurrentGroupInfo"];
            var oldName = (string)c.Body["OldGroupInfoName"];
            var old = _groups.Values.FirstOrDefault(g => (string)g["Name"] == oldName);
            if (_groups.Values.Any(g => g != old && (string)g["Name"] == (string)group["Name"]))
            {
                return Refuse(Error, "A group has that name");
            }

            if (old != null)
            {
                _groups.Remove((Guid)old["ID"]);
            }

            return Save(_groups, group);
        }

        private object DeleteRepository(Call c)
        {
            var denied = Admin(c);
            if (denied != null)
            {
                return denied;
            }

            var id = Guid.Parse(c.Args[0]);
            if (!_repositories.Remove(id))
            {
                return Refuse(Error, "No such repository");
            }

            foreach (var entry in _entries.Values.Where(e => (string)e["RepositoryID"] == c.Args[0]).ToList())
            {
                if (c.Args[1] == "")
                {
                    _entries.Remove((Guid)entry["ID"]);
                }
                else
                {
                    entry["RepositoryID"] = c.Args[1];
                }
            }

            return Ok();
        }

        private object SaveEntry(Call c, JObject entry)
        {
            var id = (Guid)entry["ID"];
            var holder = Holder(_locks, id) ?? Holder(_checkOuts, id);
            if (holder != null && holder != c.Session.UserName)
            {
                return Refuse(AccessDenied, "The entry is locked by " + holder);
            }

            if (string.IsNullOrEmpty((string)entry["RepositoryID"]))
            {
                entry["RepositoryID"] = c.Session.RepositoryID;
            }

            bool added = !_entries.ContainsKey(id);
            _entries[id] = entry;
            _version++;
            AddHistory(entry, c.Session.UserName, false);
            Notify(entry, added ? "IsAdd" : "IsEdit", added ? "added" : "edited", c.Session.UserName);
            return Ok();
        }

        private object DeleteEntry(Call c)
        {
            var id = Guid.Parse(c.Args[0]);
            var holder = Holder(_locks, id) ?? Holder(_checkOuts, id);
            if (holder != null && holder != c.Session.UserName)
            {
                return Refuse(AccessDenied, "The entry is locked by " + holder);
            }

            if (!_entries.TryGetValue(id, out var entry))
            {
                return Refuse(Error, "No such entry");
            }

            _entries.Remove(id);
            _version++;
            AddHistory(entry, c.Session.UserName, true);
            Notify(entry, "IsDelete", "deleted", c.Session.UserName);
            return Ok();
        }

        private void AddHistory(JObject entry, string user, bool deleted)
        {
            _history.Add(new JObject
            {
                ["ID"] = _history.Count + 1,
                ["ConnectionID"] = entry["ID"],
                ["ModifiedUsername"] = user,
                ["ModifiedDate"] = DateTime.UtcNow,
                ["Data"] = entry["Data"],
                ["Deleted"] = deleted,
            });
        }

        private object LoadData(Call c)
        {
            var repository = (string)c.Body["RepositoryID"];
            if (!string.IsNullOrEmpty(repository))
            {
                c.Session.RepositoryID = repository;
            }

            var entries = _entries.Values.Where(e => string.Equals((string)e["RepositoryID"], c.Session.RepositoryID, StringComparison.OrdinalIgnoreCase));
            var data = (JObject)_settings.DeepClone();
            data["Connections"] = new JArray(entries);
            data["RepositoryID"] = c.Session.RepositoryID;
            return Info(AddCache(data));
        }

        private object SaveSettings(Call c)
        {
            var denied = Admin(c);
            if (denied != null)
            {
                return denied;
            }

            _settings.RemoveAll();
            _settings.Merge(c.Body);
            _settings.Remove("Connections");
            return Ok();
        }

        // The cache ids are GUIDs that change with the version, which moves with every entry saved or deleted.
        private JObject AddCache(JObject target)
        {
            using (var md5 = MD5.Create())
            {
                var cacheID = new Guid(md5.ComputeHash(BitConverter.GetBytes(_version))).ToString();
                target["ConnectionCacheID"] = cacheID;
                target["IntelligentCacheID"] = cacheID;
            }

            target["Version"] = BitConverter.GetBytes(_version);
            return target;
        }

        // What the server keeps in its storage folder (the sessions are not kept: clients sign in again).
        private Dictionary<string, object> Kept()
        {
            return new Dictionary<string, object>
            {
                ["Passwords"] = _passwords, ["Users"] = _users, ["TwoFactor"] = _twoFactor, ["Repositories"] = _repositories,
                ["Entries"] = _entries, ["History"] = _history, ["Locks"] = _locks, ["CheckOuts"] = _checkOuts,
                ["Attachments"] = _attachments, ["Documents"] = _documents, ["Logs"] = _logs, ["Pages"] = _pages,
                ["PageHistory"] = _pageHistory, ["Todos"] = _todos, ["RoamingSettings"] = _roamingSettings, ["PrivateVaults"] = _privateVaults, ["Groups"] = _groups,
                ["Subscriptions"] = _subscriptions,
            };
        }

        private object Take(Dictionary<Guid, JObject> states, Call c, JObject state)
        {
            var id = c.Args.Length > 0 ? Guid.Parse(c.Args[0]) : (Guid)state["ConnectionID"];
            if (!_entries.ContainsKey(id))
            {
                return Refuse(Error, "No such entry");
            }

            var holder = Holder(_locks, id) ?? Holder(_checkOuts, id);
            if (holder != null && holder != c.Session.UserName)
            {
                return Refuse(Error, "Already held by " + holder);
            }

            state["ConnectionID"] = id;
            state["UserName"] = c.Session.UserName;
            states[id] = state;
            return Ok();
        }

        private object Release(Dictionary<Guid, JObject> states, Call c)
        {
            var id = Guid.Parse(c.Args[0]);
            var holder = Holder(states, id);
            if (holder == null)
            {
                return Refuse(Error, "The entry is not held");
            }

            if (holder != c.Session.UserName && Admin(c) != null)
            {
                return Refuse(AccessDenied, "Held by " + holder);
            }

            states.Remove(id);
            return Ok();
        }

        private JObject State(Dictionary<Guid, JObject> states, string id)
        {
            return states.TryGetValue(Guid.Parse(id), out var state) ? state : null;
        }

        private string Holder(Dictionary<Guid, JObject> states, Guid id)
        {
            if (!states.TryGetValue(id, out var state))
            {
                return null;
            }

            var expires = (DateTime?)state["ExpirationDate"];
            if (expires != null && expires < DateTime.UtcNow)
            {
                states.Remove(id);
                return null;
            }

            return (string)state["UserName"];
        }

        private JObject Attachment(Call c)
        {
            if (!_attachments.TryGetValue(Guid.Parse(c.Args[0]), out var attachment))
            {
                throw NotFound();
            }

            if (!Visible(attachment, c))
            {
                throw new HttpStatusException(HttpStatusCode.Forbidden, "The attachment is private");
            }

            return attachment;
        }

        private static bool Visible(JObject attachment, Call c)
        {
            return !((bool?)attachment["IsPrivate"] ?? false) || (string)attachment["Owner"] == c.Session.UserName;
        }

        private object SavePage(Call c, bool create)
        {
            var page = c.Body;
            if (create && (page["ID"] == null || (Guid)page["ID"] == Guid.Empty))
            {
                page["ID"] = Guid.NewGuid();
            }

            var id = (Guid)page["ID"];
            if (create == _pages.ContainsKey(id) || !_entries.ContainsKey((Guid)page["ConnectionID"]))
            {
                return Refuse(Error, create ? "The page exists or its entry does not" : "No such page");
            }

            if (!create)
            {
                _pageHistory.Add(new JObject { ["ID"] = _pageHistory.Count + 1, ["PageID"] = id, ["Title"] = _pages[id]["Title"] });
            }

            _pages[id] = page;
            return Info(page);
        }

        private IEnumerable<JObject> Pages(Call c)
        {
            return _pages.Values.Where(p => (string)p["ConnectionID"] == c.Args[0]);
        }

        private Dictionary<string, string> Commands()
        {
            return new Dictionary<string, string>
            {
                ["Echo"] = "Answers with its argument",
                ["EntryNames"] = "Lists the names of the stored entries, one a line",
                ["ActiveSessions"] = "Counts the logged-in sessions",
            };
        }

        private JObject Execute(string name, string argument)
        {
            string output;
            switch (name)
            {
                case "Echo":
                    output = argument;
                    break;
                case "EntryNames":
                    output = String.Join("\n", _entries.Values.Select(e => (string)e["Name"]).OrderBy(n => n));
                    break;
                case "ActiveSessions":
                    output = _sessions.Count.ToString();
                    break;
                default:
                    return new JObject { ["Success"] = false, ["Output"] = "Unknown command " + name };
            }

            return new JObject { ["Success"] = true, ["Output"] = output };
        }

        /// <summary>The entries whose XML holds a Url on the same host as the one asked for.</summary>
        private object BrowserLinker(Call c)
        {
            var uri = new Uri(c.Session.Decrypt((string)c.Body["Uri"]));
            var found = new JArray();
            foreach (var entry in _entries.Values)
            {
                var url = Field(entry, "Url");
                if (Uri.TryCreate(url, UriKind.Absolute, out var entryUri) && String.Equals(entryUri.Host, uri.Host, StringComparison.OrdinalIgnoreCase))
                {
                    found.Add(new JObject { ["id"] = entry["ID"], ["name"] = entry["Name"], ["url"] = url });
                }
            }

            return Info(c.Session.Encrypt(found.ToString(Formatting.None)));
        }

        private object WebCredentials(Call c)
        {
            var entry = Find(_entries, c.Args[0]);
            var credentials = new JObject
            {
                ["userName"] = Field(entry, "UserName"),
                ["password"] = c.Session.Encrypt(Field(entry, "Password")),
            };
            return Info(c.Session.Encrypt(credentials.ToString(Formatting.None)));
        }

        private static string Field(JObject entry, string name)
        {
            try
            {
                return XElement.Parse((string)entry["Data"] ?? "<x/>").Descendants(name).FirstOrDefault()?.Value;
            }
            catch (System.Xml.XmlException)
            {
                return null;
            }
        }

        private JObject Admin(Call c)
        {
            return (bool)_users[c.Session.UserName]["UserSecurity"]["IsAdministrator"] ? null : Refuse(AccessDenied, "Administrators only");
        }

        private static JObject Find(Dictionary<Guid, JObject> store, string id)
        {
            return store.TryGetValue(Guid.Parse(id), out var item) ? item : throw NotFound();
        }

        private static object Save(Dictionary<Guid, JObject> store, JObject item)
        {
            if (item["ID"] == null || (Guid)item["ID"] == Guid.Empty)
            {
                item["ID"] = Guid.NewGuid();
            }

            store[(Guid)item["ID"]] = item;
            return Ok();
        }

        private JObject SaveSubscription(JObject subscription)
        {
            var id = (Guid?)subscription["ID"] ?? Guid.Empty;
            if (id == Guid.Empty)
            {
                id = Guid.NewGuid();
                subscription["ID"] = id;
            }

            var mode = (int?)subscription["SaveMode"] ?? 0;
            if (mode == 2)
            {
                _subscriptions.Remove(id);
            }
            else
            {
                _subscriptions[id] = subscription;
            }

            return new JObject { ["ID"] = id, ["Result"] = OK, ["SaveMode"] = mode };
        }

        // Mails the users whose active subscriptions cover the event on the entry (its folder among theirs, if any).
        private void Notify(JObject entry, string kind, string verb, string byUser)
        {
            if (SmtpPort == 0)
            {
                return;
            }

            var group = (string)(entry["MetaData"] as JObject)?["Group"] ?? String.Empty;
            foreach (var subscription in _subscriptions.Values.Where(s => ((bool?)s["IsActive"] ?? false) && ((bool?)s[kind] ?? false)))
            {
                var folders = subscription["GroupNames"] as JArray;
                if (folders != null && folders.Count > 0 && !folders.Any(f => group.StartsWith((string)f, StringComparison.OrdinalIgnoreCase)))
                {
                    continue;
                }

                var user = _users.Values.FirstOrDefault(u => (string)u["UserSecurity"]["ID"] == (string)subscription["UserID"]);
                var email = (string)user?["UserAccount"]?["Email"];
                if (String.IsNullOrEmpty(email))
                {
                    continue;
                }

                using (var smtp = new System.Net.Mail.SmtpClient("127.0.0.1", SmtpPort))
                {
                    smtp.Send("server@localhost", email, String.Format("Entry {0}: {1}", verb, (string)entry["Name"]),
                        String.Format("The entry {0} in {1} was {2} by {3}.", (string)entry["Name"], group.Length == 0 ? "the root" : group, verb, byUser));
                }
            }
        }

        private static JObject Public(JObject item)
        {
            var copy = (JObject)item.DeepClone();
            copy.Remove("Data");
            copy.Remove("Owner");
            copy.Remove("Deleted");
            return copy;
        }

        private static HttpStatusException NotFound()
        {
            return new HttpStatusException(HttpStatusCode.NotFound, "Not found");
        }

        private static JObject Ok()
        {
            return new JObject { ["Result"] = OK };
        }

        private static JObject Refuse(int result, string message)
        {
            return new JObject { ["Result"] = result, ["ErrorMessage"] = message };
        }

        private static JObject Info(object data)
        {
            return new JObject { ["Result"] = OK, ["Data"] = data == null ? JValue.CreateNull() : JToken.FromObject(data) };
        }

        private static JObject Multi<T>(IEnumerable<T> data)
        {
            return new JObject { ["Result"] = OK, ["Data"] = JArray.FromObject(data.ToList()) };
        }

        private class Call
        {
            public string[] Args;
            public byte[] Raw;
            public Session Session;
            public string Token;
            private JToken _body;

            public JToken BodyToken
            {
                get { return _body ?? (_body = JToken.Parse(Encoding.UTF8.GetString(Raw))); }
            }

            public JObject Body
            {
                get { return (JObject)BodyToken; }
            }
        }
    }
}
