// Stands in for the online service ("Remote Desktop Manager Online" and its online drive) that RDMOWebApiClient and the
// online-drive data source call. Calls are POST /api/{call} with the arguments as a JSON array; the answer is the result
// as JSON. Everything is kept in a folder: the accounts, data sources, entries, logs, attachments and backups in
// state.json, the online drive's files under drive/. Licence, subscription and registration answers always refuse.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace OnlineServer
{
    public sealed class OnlineServer : IDisposable
    {
        private const string SessionHeader = "RDMO-Session";

        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, Tuple<string, string>> sessions = new Dictionary<string, Tuple<string, string>>();
        private readonly object locker = new object();
        private readonly string stateFile;
        private readonly JObject state;

        public OnlineServer(int port, string storageFolder, string email, string password)
        {
            Port = port;
            StorageFolder = storageFolder;
            Directory.CreateDirectory(storageFolder);
            stateFile = Path.Combine(storageFolder, "state.json");
            state = File.Exists(stateFile) ? JObject.Parse(File.ReadAllText(stateFile)) : new JObject { ["Accounts"] = new JObject(), ["DataSources"] = new JObject() };
            if (Account(email) == null)
            {
                var dataSourceID = Guid.NewGuid().ToString();
                var userID = Guid.NewGuid().ToString();
                ((JObject)state["Accounts"])[email.ToLowerInvariant()] = new JObject
                {
                    ["Email"] = email, ["Password"] = password, ["DriveToken"] = Guid.NewGuid().ToString("N"),
                    ["DataSources"] = new JArray(dataSourceID), ["Backups"] = new JArray(), ["Messages"] = new JArray(), ["NextBackupID"] = 1
                };
                ((JObject)state["DataSources"])[dataSourceID] = new JObject
                {
                    ["ID"] = dataSourceID, ["Name"] = "Online", ["Description"] = "Entries kept by the online service", ["Version"] = 1,
                    ["Settings"] = new JObject(), ["Connections"] = new JArray(), ["History"] = new JArray(), ["Deleted"] = new JArray(), ["NextHistoryID"] = 1,
                    ["Logs"] = new JArray(), ["Attachments"] = new JArray(), ["Documents"] = new JObject(), ["Overrides"] = new JObject(),
                    ["Users"] = new JArray(new JObject { ["UserSecurity"] = new JObject { ["ID"] = userID, ["Name"] = email, ["IsAdministrator"] = true }, ["UserAccount"] = new JObject { ["Email"] = email } }),
                    ["Groups"] = new JArray(), ["UserGroups"] = new JObject()
                };
                Save();
            }

            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        }

        public int Port { get; }

        public string StorageFolder { get; }

        /// <summary>The first data source of the account.</summary>
        public string DataSourceID(string email) => (string)Account(email)["DataSources"][0];

        /// <summary>The file of the account's online drive.</summary>
        public string DriveFile(string email, string fileName) => Path.Combine(StorageFolder, "drive", (string)Account(email)["DriveToken"], fileName);

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = listener.GetContext();
                    }
                    catch (Exception)
                    {
                        return;
                    }

                    ThreadPool.QueueUserWorkItem(_ => Handle(context));
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Handle(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                var path = context.Request.Url.AbsolutePath;
                if (path.StartsWith("/api/", StringComparison.Ordinal) && context.Request.HttpMethod == "POST")
                {
                    string body;
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    {
                        body = reader.ReadToEnd();
                    }

                    JToken result;
                    int status;
                    lock (locker)
                    {
                        status = Call(path.Substring(5), string.IsNullOrEmpty(body) ? new JArray() : JArray.Parse(body), context.Request.Headers[SessionHeader], out result);
                        if (status == 200)
                        {
                            Save();
                        }
                    }

                    response.StatusCode = status;
                    Write(response, "application/json", Encoding.UTF8.GetBytes(result == null ? string.Empty : result.ToString(Formatting.None)));
                }
                else if (path.StartsWith("/drive/", StringComparison.Ordinal))
                {
                    Drive(context, path.Substring(7));
                }
                else if (path == "/generate_204")
                {
                    response.StatusCode = 204;
                    response.Close();
                }
                else if (path == "/")
                {
                    Write(response, "text/plain", Encoding.UTF8.GetBytes("online service"));
                }
                else
                {
                    response.StatusCode = 404;
                    response.Close();
                }
            }
            catch (Exception ex)
            {
                response.StatusCode = 500;
                Write(response, "text/plain", Encoding.UTF8.GetBytes(ex.Message));
            }
        }

        private static void Write(HttpListenerResponse response, string contentType, byte[] data)
        {
            response.ContentType = contentType;
            response.ContentLength64 = data.Length;
            response.OutputStream.Write(data, 0, data.Length);
            response.Close();
        }

        // The online drive: GET answers 304 when the file is not newer than If-Modified-Since; POST writes the file,
        // replacing an existing one only with "Overwrite: T". An unknown drive token is refused (403).
        private void Drive(HttpListenerContext context, string rest)
        {
            var response = context.Response;
            var parts = rest.Split(new[] { '/' }, 2);
            JObject account;
            lock (locker)
            {
                account = ((JObject)state["Accounts"]).Properties().Select(p => (JObject)p.Value).FirstOrDefault(a => (string)a["DriveToken"] == parts[0]);
            }

            var fileName = parts.Length > 1 ? Path.GetFileName(Uri.UnescapeDataString(parts[1])) : string.Empty;
            if (account == null || fileName.Length == 0)
            {
                response.StatusCode = 403;
                response.Close();
                return;
            }

            var file = Path.Combine(StorageFolder, "drive", parts[0], fileName);
            if (context.Request.HttpMethod == "POST")
            {
                if (File.Exists(file) && context.Request.Headers["Overwrite"] != "T")
                {
                    response.StatusCode = 412;
                    response.Close();
                    return;
                }

                Directory.CreateDirectory(Path.GetDirectoryName(file));
                using (var output = File.Create(file))
                {
                    context.Request.InputStream.CopyTo(output);
                }

                response.StatusCode = 201;
                response.Close();
                return;
            }

            if (!File.Exists(file))
            {
                response.StatusCode = 404;
                response.Close();
                return;
            }

            var modified = File.GetLastWriteTimeUtc(file);
            modified = new DateTime(modified.Ticks - modified.Ticks % TimeSpan.TicksPerSecond, DateTimeKind.Utc);
            response.Headers[HttpResponseHeader.LastModified] = modified.ToString("R", CultureInfo.InvariantCulture);
            DateTime since;
            var header = context.Request.Headers["If-Modified-Since"];
            if (header != null && DateTime.TryParse(header, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out since) && modified <= since)
            {
                response.StatusCode = 304;
                response.Close();
                return;
            }

            Write(response, "application/octet-stream", File.ReadAllBytes(file));
        }

        private int Call(string name, JArray a, string token, out JToken result)
        {
            result = null;
            switch (name)
            {
                case "Login":
                    result = Login((string)a[0], (string)a[1], (string)a[2]);
                    return 200;
                case "GetDataSources":
                    var owner = Account((string)a[0]);
                    result = new JArray(owner != null && (string)owner["Password"] == (string)a[1] ? ((JArray)owner["DataSources"]).Select(id => Info((string)id)) : Enumerable.Empty<JObject>());
                    return 200;
                case "CreateAccount":
                    result = "Error"; // registration refuses
                    return 200;
                case "SendErrorMessage":
                case "SendSupportMessage":
                    var sender = Account((string)a[1]) ?? Account(Session(token)?.Item1) ?? state;
                    var messages = (JArray)sender["Messages"] ?? (JArray)(sender["Messages"] = new JArray());
                    messages.Add(new JObject { ["Call"] = name, ["Arguments"] = a, ["Date"] = DateTime.UtcNow });
                    return 200;
            }

            var session = Session(token);
            if (session == null)
            {
                return 401;
            }

            if (name == "Logoff")
            {
                sessions.Remove(token);
                return 200;
            }

            var account = Account(session.Item1);
            if (AccountCall(name, a, account, out result))
            {
                return 200;
            }

            var ds = session.Item2 == null ? null : (JObject)state["DataSources"][session.Item2];
            if (ds == null)
            {
                return 400;
            }

            return DataSourceCall(name, a, account, ds, out result) ? 200 : 404;
        }

        private JObject Login(string email, string password, string dataSourceID)
        {
            var account = Account(email);
            if (account == null || (string)account["Password"] != password)
            {
                return new JObject { ["Result"] = "InvalidUserNameOrPassword" };
            }

            if (!string.IsNullOrEmpty(dataSourceID) && !((JArray)account["DataSources"]).Any(id => string.Equals((string)id, dataSourceID, StringComparison.OrdinalIgnoreCase)))
            {
                return new JObject { ["Result"] = "DataSourceDoesNotExist" };
            }

            var token = Guid.NewGuid().ToString("N");
            sessions[token] = Tuple.Create((string)account["Email"], string.IsNullOrEmpty(dataSourceID) ? null : dataSourceID.ToLowerInvariant());
            var user = string.IsNullOrEmpty(dataSourceID) ? null : ((JArray)state["DataSources"][dataSourceID.ToLowerInvariant()]["Users"]).FirstOrDefault(u => (string)u["UserAccount"]["Email"] == (string)account["Email"]);
            return new JObject
            {
                ["Result"] = "Success", ["SessionID"] = token,
                ["UserInfo"] = new JObject { ["Email"] = account["Email"], ["IsOwner"] = true, ["User"] = user },
                // no online backup nor custom installer subscription
                ["OnlineBackupSubscriptionPlan"] = "None", ["OnlineBackupSubscriptionExpiration"] = null, ["CustomInstallerSubcriptionExpiration"] = null
            };
        }

        private bool AccountCall(string name, JArray a, JObject account, out JToken result)
        {
            var backups = (JArray)account["Backups"];
            Func<JToken, bool> same = b => (string)b["DataSourceName"] == (string)a[0] && (a.Count < 2 || (int)b["ID"] == (int)a[1]);
            switch (name)
            {
                case "ApplyLicense":
                    result = "InvalidLicenseKey";
                    return true;
                case "GetUserLicenses":
                case "GetCustomInstallers":
                case "GetCustomInstallersPvm":
                case "GetCustomInstallerTemplates":
                case "GetCustomInstallerTemplatesPvm":
                    result = new JArray();
                    return true;
                case "SaveUserLicense":
                case "DeleteUserLicense":
                case "AddCustomInstaller":
                case "DeleteCustomInstaller":
                    result = SaveInfo("Error"); // no licence nor subscription can be had
                    return true;
                case "GetAccountInfo":
                    result = new JObject { ["Email"] = account["Email"], ["FirstName"] = account["FirstName"], ["LastName"] = account["LastName"], ["CompanyName"] = account["CompanyName"] };
                    return true;
                case "SaveAccount":
                    foreach (var field in new[] { "FirstName", "LastName", "CompanyName" })
                    {
                        account[field] = a[0][field];
                    }

                    result = SaveInfo("OK");
                    return true;
                case "GetDriveDataSources":
                    var folder = Path.Combine(StorageFolder, "drive", (string)account["DriveToken"]);
                    result = new JArray((Directory.Exists(folder) ? Directory.GetFiles(folder) : new string[0]).Select(f => new JObject { ["Name"] = Path.GetFileNameWithoutExtension(f), ["FileName"] = Path.GetFileName(f) }));
                    return true;
                case "GetDriveConnectionsFileUrl":
                    result = $"http://127.0.0.1:{Port}/drive/{account["DriveToken"]}/{Uri.EscapeDataString(Path.GetFileName((string)a[0]))}";
                    return true;
                case "SaveBackupHistory":
                    var id = (int)account["NextBackupID"];
                    account["NextBackupID"] = id + 1;
                    var backup = (JObject)a[0].DeepClone();
                    backup["ID"] = id;
                    backup["Date"] = DateTime.UtcNow;
                    backup["Note"] = null;
                    backup["Data"] = a[1];
                    backups.Add(backup);
                    result = "Success";
                    return true;
                case "GetBackupDataSources":
                    result = new JArray(backups.Select(b => (string)b["DataSourceName"]).Distinct());
                    return true;
                case "GetBackupHistory":
                    result = new JArray(backups.Where(same).Select(b => { var c = (JObject)b.DeepClone(); c.Remove("Data"); return c; }));
                    return true;
                case "RestoreBackupHistory":
                    result = backups.FirstOrDefault(same)?["Data"];
                    return true;
                case "SaveBackupHistoryNote":
                case "StarBackupHistory":
                    var found = backups.FirstOrDefault(same);
                    if (found != null)
                    {
                        found[name == "StarBackupHistory" ? "Star" : "Note"] = a[2];
                    }

                    result = found == null ? "Error" : "Success";
                    return true;
                case "DeleteBackup":
                case "DeleteBackupHistory":
                    var removed = backups.Where(same).ToList();
                    removed.ForEach(b => b.Remove());
                    result = SaveInfo(removed.Count > 0 ? "OK" : "Error");
                    return true;
            }

            result = null;
            return false;
        }

        private bool DataSourceCall(string name, JArray a, JObject account, JObject ds, out JToken result)
        {
            var connections = (JArray)ds["Connections"];
            var logs = (JArray)ds["Logs"];
            var attachments = (JArray)ds["Attachments"];
            var users = (JArray)ds["Users"];
            var groups = (JArray)ds["Groups"];
            var userGroups = (JObject)ds["UserGroups"];
            result = null;
            switch (name)
            {
                case "GetDataSourceInfo":
                    result = Info((string)ds["ID"]);
                    return true;
                case "GetDataSourceDetailInfo":
                    result = new JObject { ["IsOwner"] = true, ["IsAdministrator"] = true };
                    return true;
                case "GetDataSourceSettingsAndConnectionsEx":
                    var settings = (JObject)ds["Settings"].DeepClone();
                    settings["IncludeConnections"] = true;
                    settings["Connections"] = connections.DeepClone();
                    AddCache(settings, ds);
                    result = settings;
                    return true;
                case "SaveDataSourceSettings":
                    ds["Settings"] = a[0];
                    result = SaveInfo("OK");
                    return true;
                case "GetConnectionsEx":
                    result = new JObject { ["Connections"] = connections.DeepClone(), ["Version"] = Version(ds) };
                    return true;
                case "GetConnectionCacheIDAndVersion":
                    result = AddCache(new JObject(), ds);
                    return true;
                case "GetMaxSessionVersion":
                    result = Version(ds);
                    return true;
                case "SaveConnection":
                case "SaveConnections":
                    foreach (JObject connection in name == "SaveConnection" ? new JArray(a[0]) : (JArray)a[0])
                    {
                        var old = Find(connections, "ID", connection["ID"]);
                        if (old != null)
                        {
                            AddHistory(ds, "History", old, account);
                            old.Remove();
                        }

                        connections.Add(connection);
                    }

                    ds["Version"] = (long)ds["Version"] + 1;
                    result = new JObject { ["Result"] = "OK", ["Exists"] = true };
                    return true;
                case "DeleteConnection":
                    var deleted = Find(connections, "ID", a[0]);
                    if (deleted != null)
                    {
                        AddHistory(ds, "Deleted", deleted, account);
                        deleted.Remove();
                        ds["Version"] = (long)ds["Version"] + 1;
                    }

                    result = deleted != null;
                    return true;
                case "SaveConnectionOverride":
                    ds["Overrides"][(string)a[0]["ID"]] = a[0]["Data"];
                    result = SaveInfo("OK");
                    return true;
                case "GetConnectionOverridesHash":
                    using (var md5 = MD5.Create())
                    {
                        result = Convert.ToBase64String(md5.ComputeHash(Encoding.UTF8.GetBytes(ds["Overrides"].ToString(Formatting.None))));
                    }

                    return true;
                case "IsMaximumUserReached":
                    result = true; // no subscription: no user can be added
                    return true;
                case "ChangePassword":
                    var match = (string)account["Password"] == (string)a[0];
                    if (match)
                    {
                        account["Password"] = a[1];
                    }

                    result = SaveInfo(match ? "OK" : "AccessDenied");
                    return true;
                case "ChangeSecurityProvider":
                    ds["Settings"] = a[1];
                    ds["Connections"] = a[0];
                    ds["Version"] = (long)ds["Version"] + 1;
                    result = SaveInfo("OK");
                    return true;
                case "GetUsers":
                    result = users;
                    return true;
                case "GetUser":
                    result = users.FirstOrDefault(u => Same(u["UserSecurity"]["ID"], a[0]));
                    return true;
                case "SaveUser":
                    users.Where(u => Same(u["UserSecurity"]["ID"], a[0]["UserSecurity"]["ID"])).ToList().ForEach(u => u.Remove());
                    users.Add(a[0]);
                    result = SaveInfo("OK");
                    return true;
                case "DeleteUserInfo":
                    var user = users.FirstOrDefault(u => Same(u["UserSecurity"]["ID"], a[0]));
                    user?.Remove();
                    result = SaveInfo(user != null ? "OK" : "Error");
                    return true;
                case "SaveUserSettings":
                    ds["UserSettings"] = a[0];
                    return true;
                case "GetGroupInfos":
                    result = groups;
                    return true;
                case "GetGroupInfosByUserInfoId":
                    result = new JArray(groups.Where(g => ((JArray)userGroups[(string)a[0]] ?? new JArray()).Any(id => Same(id, g["ID"]))));
                    return true;
                case "GetUserGroupInfos":
                    result = userGroups[(string)a[0]] ?? new JArray();
                    return true;
                case "SaveGroupInfo":
                    groups.Where(g => Same(g["ID"], a[1]["ID"]) || (string)g["Name"] == (string)a[0]).ToList().ForEach(g => g.Remove());
                    groups.Add(a[1]);
                    result = SaveInfo("OK");
                    return true;
                case "DeleteGroupInfo":
                    var group = Find(groups, "ID", a[0]);
                    group?.Remove();
                    result = SaveInfo(group != null ? "OK" : "Error");
                    return true;
                case "AddLogEntry":
                    logs.Add(a[0]);
                    result = SaveInfo("OK");
                    return true;
                case "UpdateLogEntry3":
                    Find(logs, "ID", a[0]["ID"])?.Remove();
                    logs.Add(a[0]);
                    result = SaveInfo("OK");
                    return true;
                case "UpdateLogEntry4":
                    var log = Find(logs, "ID", a[0]);
                    if (log != null)
                    {
                        log["EndDateTime"] = a[1];
                        log["ClosePrompt"] = a[2];
                    }

                    result = SaveInfo(log != null ? "OK" : "Error");
                    return true;
                case "GetLogEntries":
                    result = new JObject { ["Data"] = LogTable(logs.Where(l => IsNull(a[0]["ConnectionId"]) || Same(l["ConnectionID"], a[0]["ConnectionId"]))) };
                    return true;
                case "GetOpenedConnections":
                case "GetOpenedConnectionInfo":
                    result = new JArray(logs.Where(l => IsNull(l["EndDateTime"]) && (name == "GetOpenedConnections" || Same(l["ConnectionID"], a[0]))));
                    return true;
                case "GetGroupNames":
                    result = new JArray(connections.Select(c => (string)c["MetaData"]?["Group"]).Where(g => !string.IsNullOrEmpty(g)).Distinct());
                    return true;
                case "GetMachineNames":
                case "GetUserNames":
                    result = new JArray(logs.Select(l => (string)l[name == "GetMachineNames" ? "MachineName" : "UserName"]).Where(v => !string.IsNullOrEmpty(v)).Distinct());
                    return true;
                case "GetHistory":
                    result = new JArray(ds["History"].Where(h => Same(h["ConnectionID"], a[0])).Select(WithoutData));
                    return true;
                case "GetHistoryDeleted":
                    result = new JArray(ds["Deleted"].Select(WithoutData));
                    return true;
                case "GetHistoryData":
                    result = ds["History"].FirstOrDefault(h => Same(h["ConnectionID"], a[0]) && (int)h["ID"] == (int)a[1])?["Data"];
                    return true;
                case "DeleteHistory":
                    ds["History"].Where(h => (IsNull(a[0]) || Same(h["ConnectionID"], a[0])) && (IsNull(a[1]) || (int)h["ID"] == (int)a[1])
                        && (IsNull(a[2]) || (DateTime)h["ModifiedDate"] < (DateTime)a[2])).ToList().ForEach(h => h.Remove());
                    return true;
                case "TruncateHistory":
                    ds["History"].Where(h => (DateTime)h["ModifiedDate"] < (DateTime)a[0]).ToList().ForEach(h => h.Remove());
                    return true;
                case "GetAttachments":
                    result = new JArray(attachments.Where(t => Same(t["ConnectionID"], a[0]) && !(bool)t["IsPrivate"]));
                    return true;
                case "GetPrivateAttachments":
                    result = new JArray(attachments.Where(t => Same(t["ConnectionID"], a[0]) && (bool)t["IsPrivate"]));
                    return true;
                case "GetEmbeddedAttachment":
                    var embedded = attachments.FirstOrDefault(t => Same(t["ConnectionID"], a[0]) && (string)t["PrivateSubType"] == (string)a[1]);
                    result = embedded == null ? null : JsonConvert.DeserializeXmlNode(new JObject { ["AttachmentItem"] = embedded }.ToString()).OuterXml;
                    return true;
                case "GetAttachmentDocument":
                    result = ds["Documents"][(string)a[1]];
                    return true;
                case "SaveAttachment":
                    Find(attachments, "ID", a[0]["ID"])?.Remove();
                    attachments.Add(a[0]);
                    result = SaveInfo("OK");
                    return true;
                case "SaveAttachmentDocument":
                    ds["Documents"][(string)a[1]] = a[2];
                    result = SaveInfo("OK");
                    return true;
                case "DeleteAttachment":
                    var attachment = Find(attachments, "ID", a[0]["ID"]);
                    attachment?.Remove();
                    ((JObject)ds["Documents"]).Remove((string)a[0]["ID"]);
                    result = SaveInfo(attachment != null ? "OK" : "Error");
                    return true;
            }

            return false;
        }

        private JObject Account(string email)
        {
            return email == null ? null : (JObject)state["Accounts"][email.ToLowerInvariant()];
        }

        private Tuple<string, string> Session(string token)
        {
            Tuple<string, string> session;
            return token != null && sessions.TryGetValue(token, out session) ? session : null;
        }

        // The data source's information: counts, and no subscription (no licence, no expiry, no quotas).
        private JObject Info(string id)
        {
            var ds = (JObject)state["DataSources"][id];
            return new JObject
            {
                ["ID"] = ds["ID"], ["Name"] = ds["Name"], ["Description"] = ds["Description"], ["SubscriptionType"] = "None",
                ["IsEnabled"] = true, ["IsTrial"] = false, ["License"] = string.Empty, ["LicenseExpiration"] = null,
                ["AllowAttachments"] = true, ["AllowConnectionLogs"] = true, ["AllowSharing"] = true,
                ["ConnectionCount"] = ds["Connections"].Count(), ["UserCount"] = ds["Users"].Count(),
                ["AttachmentSize"] = ds["Documents"].Values().Sum(d => Convert.FromBase64String((string)d).Length)
            };
        }

        private static JObject SaveInfo(string result)
        {
            return new JObject { ["Result"] = result };
        }

        private static JToken Version(JObject ds)
        {
            return Convert.ToBase64String(BitConverter.GetBytes((long)ds["Version"]));
        }

        // The cache ids are GUIDs that change with the data source's version (made of its id and version).
        private static JObject AddCache(JObject target, JObject ds)
        {
            using (var md5 = MD5.Create())
            {
                var cacheID = new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes((string)ds["ID"] + "/" + (long)ds["Version"]))).ToString();
                target["ConnectionCacheID"] = cacheID;
                target["IntelligentCacheID"] = cacheID;
            }

            target["Version"] = Version(ds);
            return target;
        }

        private static void AddHistory(JObject ds, string list, JToken connection, JObject account)
        {
            var id = (int)ds["NextHistoryID"];
            ds["NextHistoryID"] = id + 1;
            ((JArray)ds[list]).Add(new JObject { ["ID"] = id, ["ConnectionID"] = connection["ID"], ["ModifiedUsername"] = account["Email"], ["ModifiedDate"] = DateTime.UtcNow, ["Data"] = connection["Data"] });
        }

        private static JToken WithoutData(JToken history)
        {
            var copy = (JObject)history.DeepClone();
            copy.Remove("Data");
            return copy;
        }

        private static JToken Find(JArray list, string key, JToken value)
        {
            return list.FirstOrDefault(item => Same(item[key], value));
        }

        private static bool IsNull(JToken token)
        {
            return token == null || token.Type == JTokenType.Null;
        }

        private static bool Same(JToken a, JToken b)
        {
            return a != null && b != null && string.Equals((string)a, (string)b, StringComparison.OrdinalIgnoreCase);
        }

        // The logs as the XML of a data table, which the client reads back with DataTable.ReadXml.
        private static string LogTable(IEnumerable<JToken> logs)
        {
            var table = new DataTable("Logs");
            var columns = new[] { "ID", "ConnectionID", "ConnectionName", "GroupName", "Message", "UserName", "MachineName", "StartDateTime", "EndDateTime", "Comment", "Prompt", "ClosePrompt" };
            foreach (var column in columns)
            {
                table.Columns.Add(column, column.EndsWith("DateTime", StringComparison.Ordinal) ? typeof(DateTime) : typeof(string));
            }

            foreach (var log in logs)
            {
                table.Rows.Add(columns.Select(c => IsNull(log[c]) ? DBNull.Value : c.EndsWith("DateTime", StringComparison.Ordinal) ? (object)(DateTime)log[c] : (string)log[c]).ToArray());
            }

            using (var writer = new StringWriter())
            {
                table.WriteXml(writer, XmlWriteMode.WriteSchema);
                return writer.ToString();
            }
        }

        private void Save()
        {
            File.WriteAllText(stateFile, state.ToString());
        }
    }
}
