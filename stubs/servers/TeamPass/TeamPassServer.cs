// Stands in for a TeamPass password server's HTTP API (GET <host>/?api/index.php=<action>&<category>[&<id>]&apikey=<key>&json=<data>):
// folders, items and users kept in memory; a wrong API key is refused.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TeamPass
{
    public class TeamPassServer : IDisposable
    {
        private readonly string _apiKey;
        private readonly Dictionary<string, JObject> _folders = new Dictionary<string, JObject>();
        private readonly Dictionary<string, JObject> _items = new Dictionary<string, JObject>();
        private readonly HttpListener _listener = new HttpListener();
        private readonly object _lock = new object();
        private readonly Dictionary<string, JObject> _users = new Dictionary<string, JObject>();
        private int _lastFolderId;
        private int _lastItemId;

        public TeamPassServer(int port, string apiKey)
        {
            _apiKey = apiKey;
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void Listen()
        {
            while (true)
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
            (int Status, JToken Body) answer;
            try
            {
                lock (_lock)
                {
                    answer = Answer(context.Request.RawUrl);
                }
            }
            catch (Exception ex)
            {
                answer = Error(400, ex.Message);
            }

            var bytes = Encoding.UTF8.GetBytes(answer.Body.ToString(Formatting.None));
            context.Response.StatusCode = answer.Status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private (int, JToken) Answer(string rawUrl)
        {
            var query = rawUrl.Contains("?") ? rawUrl.Substring(rawUrl.IndexOf('?') + 1) : "";
            var values = new Dictionary<string, string>();
            var words = new List<string>();
            foreach (var part in query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var equals = part.IndexOf('=');
                if (equals < 0)
                {
                    words.Add(WebUtility.UrlDecode(part));
                }
                else
                {
                    values[WebUtility.UrlDecode(part.Substring(0, equals))] = WebUtility.UrlDecode(part.Substring(equals + 1));
                }
            }

            values.TryGetValue("apikey", out var apiKey);
            if (apiKey != _apiKey)
            {
                return Error(403, "Access denied");
            }

            values.TryGetValue("api/index.php", out var action);
            values.TryGetValue("json", out var json);
            var category = words.FirstOrDefault();
            var id = words.Skip(1).FirstOrDefault();
            switch (action + " " + category)
            {
                case "read item":
                    return ReadItems(json ?? "");
                case "read folder":
                    return ReadFolder(json ?? "");
                case "info folder":
                    return FolderInfo(json ?? "");
                case "add item":
                    return SaveItem(null, Fields(json, 9));
                case "update item":
                    return SaveItem(id ?? "", Fields(json, 9));
                case "delete item":
                    return _items.Remove(json ?? "") ? (200, new JObject { ["status"] = "item deleted" }) : Error(404, "No item found");
                case "add folder":
                    return AddFolder(Fields(json, 5));
                case "update folder":
                    return UpdateFolder(id ?? "", Fields(json, 3));
                case "delete folder":
                    return DeleteFolders(json ?? "");
                case "add user":
                    return AddUser(Fields(json, 11));
                default:
                    return Error(400, "Unknown request");
            }
        }

        private static string[] Fields(string base64, int count)
        {
            var fields = Encoding.UTF8.GetString(Convert.FromBase64String(base64 ?? "")).Split(';');
            if (fields.Length < count)
            {
                throw new FormatException($"Expected {count} fields, got {fields.Length}.");
            }
            return fields;
        }

        private static (int, JToken) Error(int status, string message)
        {
            return (status, new JObject { ["err"] = message });
        }

        private (int, JToken) ReadItems(string json)
        {
            if (_users.ContainsKey(json))
            {
                return (200, new JObject(_items.Values.Select(i => new JProperty((string)i["id"], ItemView(i)))));
            }

            var items = json.Split(';').Where(_items.ContainsKey).Select(id => ItemView(_items[id])).ToList();
            return items.Count == 0 ? Error(404, "No item found") : (200, new JArray(items));
        }

        private (int, JToken) ReadFolder(string json)
        {
            if (_users.TryGetValue(json, out var user))
            {
                var accessType = (string)user["read_only"] == "True" ? "R" : "W";
                return (200, new JObject(_folders.Values.Select(f => new JProperty((string)f["id"], new JObject
                {
                    ["id"] = f["id"],
                    ["label"] = f["title"],
                    ["level"] = Ancestors((string)f["id"]).Count().ToString(),
                    ["accesstype"] = accessType
                }))));
            }

            if (!_folders.ContainsKey(json))
            {
                return Error(404, "No folder found");
            }
            return (200, new JArray(_items.Values.Where(i => (string)i["folder"] == json).Select(ItemView)));
        }

        private (int, JToken) FolderInfo(string id)
        {
            if (!_folders.TryGetValue(id, out var folder))
            {
                return Error(404, "No folder found");
            }
            return (200, new JObject
            {
                ["title"] = folder["title"],
                ["personal_folder"] = folder["personal_folder"],
                ["renewal_period"] = folder["renewal_period"],
                ["parent_id"] = folder["parent_id"],
                ["path"] = FolderPath(id)
            });
        }

        private (int, JToken) SaveItem(string id, string[] fields)
        {
            if (id != null && !_items.ContainsKey(id))
            {
                return Error(404, "No item found");
            }
            if (!_folders.ContainsKey(fields[3]))
            {
                return Error(404, "No folder found");
            }

            var added = id == null;
            id = id ?? (++_lastItemId).ToString();
            _items[id] = new JObject
            {
                ["id"] = id,
                ["label"] = fields[0],
                ["pwd"] = fields[1],
                ["description"] = fields[2],
                ["folder"] = fields[3],
                ["login"] = fields[4],
                ["email"] = fields[5],
                ["url"] = fields[6],
                ["tags"] = new JArray(fields[7].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)),
                ["anyone_can_modify"] = fields[8]
            };
            return added
                ? (200, new JObject { ["status"] = "item added", ["new_item_id"] = id })
                : (200, new JObject { ["status"] = "item updated", ["item_id"] = id });
        }

        private (int, JToken) AddFolder(string[] fields)
        {
            var parentId = string.IsNullOrEmpty(fields[2]) ? "0" : fields[2];
            if (parentId != "0" && !_folders.ContainsKey(parentId))
            {
                return Error(404, "No parent folder found");
            }

            var id = (++_lastFolderId).ToString();
            _folders[id] = new JObject
            {
                ["id"] = id,
                ["title"] = fields[0],
                ["complexity"] = fields[1],
                ["parent_id"] = parentId,
                ["renewal_period"] = fields[3],
                ["personal_folder"] = fields[4]
            };
            return (200, new JObject { ["status"] = "folder created", ["new_folder_id"] = id });
        }

        private (int, JToken) UpdateFolder(string id, string[] fields)
        {
            if (!_folders.TryGetValue(id, out var folder))
            {
                return Error(404, "No folder found");
            }

            folder["title"] = fields[0];
            folder["complexity"] = fields[1];
            folder["renewal_period"] = fields[2];
            return (200, new JObject { ["status"] = "folder updated" });
        }

        private (int, JToken) DeleteFolders(string json)
        {
            var ids = json.Split(';').Where(_folders.ContainsKey).ToList();
            if (ids.Count == 0)
            {
                return Error(404, "No folder found");
            }

            var doomed = _folders.Keys.Where(f => Ancestors(f).Any(ids.Contains)).ToList();
            foreach (var item in _items.Values.Where(i => doomed.Contains((string)i["folder"])).ToList())
            {
                _items.Remove((string)item["id"]);
            }
            doomed.ForEach(f => _folders.Remove(f));
            return (200, new JObject { ["status"] = "folder deleted" });
        }

        private (int, JToken) AddUser(string[] fields)
        {
            if (string.IsNullOrEmpty(fields[0]) || _users.ContainsKey(fields[0]))
            {
                return Error(409, "User already exists or has no login");
            }

            _users[fields[0]] = new JObject
            {
                ["login"] = fields[0],
                ["name"] = fields[1],
                ["lastname"] = fields[2],
                ["pwd"] = fields[3],
                ["email"] = fields[4],
                ["administrated_by"] = fields[5],
                ["read_only"] = fields[6],
                ["roles"] = new JArray(fields[7].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)),
                ["admin"] = fields[8],
                ["manager"] = fields[9],
                ["personal_folder"] = fields[10]
            };
            return (200, new JObject { ["status"] = "user added" });
        }

        private JObject ItemView(JObject item)
        {
            var view = (JObject)item.DeepClone();
            view["path"] = FolderPath((string)item["folder"]);
            return view;
        }

        /// <summary>The folder itself, then its parents up to the root.</summary>
        private IEnumerable<string> Ancestors(string id)
        {
            while (_folders.TryGetValue(id, out var folder))
            {
                yield return id;
                id = (string)folder["parent_id"];
            }
        }

        private string FolderPath(string id)
        {
            return string.Join("/", Ancestors(id).Reverse().Select(f => (string)_folders[f]["title"]));
        }
    }
}
