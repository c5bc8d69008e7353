/*
 * Wraps an HTTP API that stores items with passwords, folders and users in static async methods
 * that add, read, update and delete them. Each method joins its fields with semicolons, and write
 * calls base64-encode and URL-escape that text before sending it as the json query value. The
 * request is a GET built from Uri, the fixed API path, an action word, a category word and the
 * ApiKey pair. All calls share one static HttpClient plus the static Uri and key, so those two
 * must be set before the first request. Most methods catch errors from the request and parsing
 * step, write them to the console, and return an empty string, null or the list built so far.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace TeamPassManagement
{
    public static class TeamPassHelper
    {
        /// <summary>
        /// Used as the name of the first query parameter, with an action word as its value, giving
        /// for example ?api/index.php=read.
        /// </summary>
        private const string TeamPassApiPath = "api/index.php";
        private const string ReadAction = "read";
        private const string AddAction = "add";
        private const string DeleteAction = "delete";
        private const string UpdateAction = "update";
        private const string InfoAction = "info";

        /// <summary>
        /// Raw key as set; the ApiKey getter adds the parameter name around it.
        /// </summary>
        private static string _key;
        /// <summary>
        /// Base address that every request string starts with; shared by all methods.
        /// </summary>
        private static string _uri;
        /// <summary>
        /// One client is reused by every call instead of being created per request.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient();

        public static string ApiKey
        {
            // Returns a ready query pair so format strings can drop it between & separators;
            // reading back after setting K therefore yields "apikey=K", not K.
            get { return "apikey=" + _key; }
            set { _key = value; }
        }

        public static string Uri { get { return _uri; } set { _uri = value; } }

        public static async Task<string> AddItem(string label, string password, string description, string folderId, string login, string email, string url, string[] tags, bool modifiedByAnyOne)
        {
            string category = "item";
            // Field order is fixed: label;password;description;folderId;login;email;url; then tags
            // and the modify flag are appended below.
            string data = label + ";" + password + ";" + description + ";" + folderId + ";" + login + ";" + email + ";" + url + ";";
            string tagsString = string.Empty;

            // Tags become one comma list: {"x","y"} gives "x,y," and the trim below makes "x,y";
            // no tags leaves an empty field.
            Array.ForEach(tags, tag => tagsString += tag + ",");
            if (tagsString.Length > 0)
                tagsString = tagsString.Substring(0, tagsString.Length - 1);

            // Base64 output can hold +, / and =, which carry meaning in a query string, so the
            // encoded text is escaped again before it goes into the URL.
            data = System.Uri.EscapeDataString(Base64Encode(data + tagsString + ";" + (modifiedByAnyOne ? "True" : "False")));

            string result = string.Empty;
            try
            {
                // With Uri U and key K this requests U?api/index.php=add&item&apikey=K&json=D,
                // where D is the escaped payload.
                var a = await Client.GetStringAsync(string.Format("{0}?{1}={2}&{3}&{5}&json={4}", Uri, TeamPassApiPath, AddAction, category, data, ApiKey));
                var obj = JObject.Parse(a);
                // The result is taken by position, the second property of the reply object, so it
                // depends on the order in which the server writes its fields.
                result = (string)obj.Properties().ElementAt(1).Value;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return string.Empty;
            }
            return result;
        }

        public static async Task<string> AddUser(string login, string name, string lastname, string password, string email,
            string administratedBy, bool readOnly, string[] roles, bool userIsAdmin, bool userIsManager, bool personnalFolder)
        {
            string category = "user";
            // The read-only flag is written as the words True or False, like every boolean sent by
            // this class.
            string data = login + ";" + name + ";" + lastname + ";" + password + ";" + email + ";" + administratedBy + ";" + (readOnly ? "True" : "False") + ";";

            // Roles {"a","b"} add "a,b,"; null adds ";" instead, so the next step has one trailing
            // character to cut in both cases.
            if (roles != null)
                foreach (string role in roles)
                    data += role + ",";
            else
                data += ";";

            // Cuts the trailing comma, or the placeholder ";" for null roles; an empty array
            // instead cuts the ";" after the read-only flag, which the next line restores, so it
            // also gives an empty roles field.
            data = data.Substring(0, data.Length - 1);
            data += ";";
            data += (userIsAdmin ? "True" : "False") + ";";
            data += (userIsManager ? "True" : "False") + ";";
            data += personnalFolder ? "True" : "False";

            string result = string.Empty;
            try
            {
                // Unlike item creation, the user reply is read from its first property.
                var a = await Client.GetStringAsync(string.Format("{0}?{1}={2}&{3}&{5}&json={4}", Uri, TeamPassApiPath, AddAction, category, System.Uri.EscapeDataString(Base64Encode(data)), ApiKey));
                var obj = JObject.Parse(a);
                result = (string)obj.Properties().ElementAt(0).Value;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return string.Empty;
            }
            return result;
        }

        public static async Task<string> DeleteFolder(string folderId)
        {
            string category = "folder";

            string result = string.Empty;
            try
            {
                // The folder id is sent as the json value without base64 encoding or escaping.
                var a = await Client.GetStringAsync(string.Format("{0}?{1}={2}&{3}&{5}&json={4}", Uri, TeamPassApiPath, DeleteAction, category, folderId, ApiKey));
                var obj = JObject.Parse(a);
                result = (string)obj.Properties().ElementAt(0).Value;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return string.Empty;
            }
            return result;
        }

        /// <summary>
        /// Returns no task, so callers cannot await it or learn whether the delete worked; errors
        /// reach only the console.
        /// </summary>
        public static async void DeleteItem(string itemId)
        {
            string category = "item";

            try
            {
                await Client.GetStringAsync(string.Format("{0}?{1}={2}&{3}&{5}&json={4}", Uri, TeamPassApiPath, DeleteAction, category, itemId, ApiKey));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// The array must hold at least one id: an empty one makes the Substring call below throw
        /// before the try block, so that exception reaches the caller.
        /// </summary>
        public static async Task<string> DeleteTeamPassFolder(string[] folderIds)
        {
            string category = "folder";
            string data = string.Empty;

            // Ids {"3","7"} build "3;7;", and the trim below leaves "3;7".
            foreach (string id in folderIds)
                data += id + ";";

            data = data.Substring(0, data.Length - 1);

            string result = string.Empty;
            try
            {
                var a = await Client.GetStringAsync(string.Format("{0}?{1}={2}&{3}&{5}&json={4}", Uri, TeamPassApiPath, DeleteAction, category, data, ApiKey));
                var obj = JObject.Parse(a);
                result = (string)obj.Properties().ElementAt(0).Value;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return string.Empty;
            }
            return result;
        }

        /// <summary>
        /// Returns null rather than an empty folder when the request or parsing fails.
        /// </summary>
        public static async Task<TeamPassFolder> GetFolderInformation(string folderId)
        {
            string category = "folder";

            var folder = new TeamPassFolder();
            try
            {
                var a = await Client.GetStringAsync(string.Format("{0}?{1}={2}&{3}&{5}&json={4}", Uri, TeamPassApiPath, InfoAction, category, folderId, ApiKey));
                var properties = JObject.Parse(a).Properties();
                // Materializes the properties once so the positional reads below do not
                // re-enumerate the object.
                JProperty[] arr = properties as JProperty[] ?? properties.ToArray();
                // Fields are read by position, title through path as properties 0 to 4, so a reply
                // with fewer properties throws and the method returns null.
                folder.Title = (string)arr.ElementAt(0).Value;
                folder.PersonalFolder = (string)arr.ElementAt(1).Value;
                folder.RenewalPeriod = (string)arr.ElementAt(2).Value;
                folder.ParentID = (string)arr.ElementAt(3).Value;
                folder.Path = (string)arr.ElementAt(4).Value;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return null;
            }
            return folder;
        }

        public static async Task<List<TeamPassFolder>> GetFolders(string username)
        {
            string category = "folder";

            List<TeamPassFolder> folders = new List<TeamPassFolder>();

            try
            {
                var a = await Client.GetStringAsync(string.Format("{0}?{1}={2}&{3}&{5}&json={4}", Uri, TeamPassApiPath, ReadAction, category, username, ApiKey));
                var obj = JObject.Parse(a);
                // The reply is an object whose property values are folder objects; the property
                // names themselves are not used.
                foreach (var o in obj.Properties())
                {
                    var folder = new TeamPassFolder();
                    // A property whose value is not an object makes this cast throw, and the catch
                    // then returns the folders read before it.
                    JObject o1 = (JObject)o.Value;
                    folder.ID = (string)o1["id"];
                    folder.Title = (string)o1["label"];
                    folder.Level = (string)o1["level"];
                    folder.AccessType = (string)o1["accesstype"];
                    folders.Add(folder);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return folders;
            }
            return folders;
        }

        public static async Task<List<TeamPassItem>> GetItemInformation(string itemId)
        {
            string category = "item";

            List<TeamPassItem> items = new List<TeamPassItem>();

            try
            {
                var a = await Client.GetStringAsync(string.Format("{0}?{1}={2}&{3}&{5}&json={4}", Uri, TeamPassApiPath, ReadAction, category, itemId, ApiKey));
                // Expects a JSON array; an object reply makes parsing throw and the method returns
                // an empty list.
                var obj = JArray.Parse(a);

                // Missing fields in an entry are cast to null rather than throwing.
                for (var i = 0; i < obj.Count(); i++)
                {
                    var item = new TeamPassItem();
                    item.ID = (string)obj[i]["id"];
                    item.Label = (string)obj[i]["label"];
                    item.Description = (string)obj[i]["description"];
                    item.Login = (string)obj[i]["login"];
                    item.Email = (string)obj[i]["email"];
                    item.Url = (string)obj[i]["url"];
                    item.Password = (string)obj[i]["pwd"];
                    item.FolderID = (string)obj[i]["folder"];
                    item.Path = (string)obj[i]["path"];
                    items.Add(item);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return items;
            }
            return items;
        }

        public static async Task<List<TeamPassItem>> GetItemsInFolder(string folderId)
        {
            string category = "folder";

            List<TeamPassItem> items = new List<TeamPassItem>();

            try
            {
                var a = await Client.GetStringAsync(string.Format("{0}?{1}={2}&{3}&{5}&json={4}", Uri, TeamPassApiPath, ReadAction, category, folderId, ApiKey));
                // Same array reply and per-entry mapping as the single item read, but asked with
                // the folder category.
                var obj = JArray.Parse(a);

                for (var i = 0; i < obj.Count(); i++)
                {
                    var item = new TeamPassItem();
                    item.ID = (string)obj[i]["id"];
                    item.Label = (string)obj[i]["label"];
                    item.Description = (string)obj[i]["description"];
                    item.Login = (string)obj[i]["login"];
                    item.Email = (string)obj[i]["email"];
                    item.Url = (string)obj[i]["url"];
                    item.Password = (string)obj[i]["pwd"];
                    item.FolderID = (string)obj[i]["folder"];
                    item.Path = (string)obj[i]["path"];
                    items.Add(item);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return items;
            }
            return items;
        }

        public static async Task<List<TeamPassItem>> GetItemsInformation(string[] itemIds)
        {
            string category = "item";

            List<TeamPassItem> items = new List<TeamPassItem>();

            string tmp = string.Empty;
            // Ids are joined like folder ids, "3;7", and the same non-empty precondition applies
            // because the trim runs outside the try.
            foreach (string id in itemIds)
                tmp += id + ";";
            tmp = tmp.Substring(0, tmp.Length - 1);

            try
            {
                var a = await Client.GetStringAsync(string.Format("{0}?{1}={2}&{3}&{5}&json={4}", Uri, TeamPassApiPath, ReadAction, category, tmp, ApiKey));
                var obj = JArray.Parse(a);

                for (var i = 0; i < obj.Count(); i++)
                {
                    var item = new TeamPassItem();
                    item.ID = (string)obj[i]["id"];
                    item.Label = (string)obj[i]["label"];
                    item.Description = (string)obj[i]["description"];
                    item.Login = (string)obj[i]["login"];
                    item.Email = (string)obj[i]["email"];
                    item.Url = (string)obj[i]["url"];
                    item.Password = (string)obj[i]["pwd"];
                    item.FolderID = (string)obj[i]["folder"];
                    item.Path = (string)obj[i]["path"];
                    items.Add(item);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return items;
            }
            return items;
        }

        public static async Task<List<TeamPassItem>> GetUserItems(string username)
        {
            string category = "item";

            List<TeamPassItem> items = new List<TeamPassItem>();

            try
            {
                var a = await Client.GetStringAsync(string.Format("{0}?{1}={2}&{3}&{5}&json={4}", Uri, TeamPassApiPath, ReadAction, category, username, ApiKey));
                // Unlike the array reads above, user items come back as an object whose property
                // values are item objects.
                var obj = JObject.Parse(a);
                foreach (var o in obj.Properties())
                {
                    var item = new TeamPassItem();
                    JObject o1 = (JObject)o.Value;
                    item.ID = (string)o1["id"];
                    item.Label = (string)o1["label"];
                    item.Description = (string)o1["description"];
                    item.Login = (string)o1["login"];
                    item.Email = (string)o1["email"];
                    item.Url = (string)o1["url"];
                    item.Password = (string)o1["pwd"];
                    item.FolderID = (string)o1["folder"];
                    item.Path = (string)o1["path"];
                    items.Add(item);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return items;
            }
            return items;
        }

        public static async Task<string> AddFolder(string title, string complexity_level, string parent_id, string renewal_period, string personnal)
        {
            string category = "folder";
            // The last field has no trailing semicolon, whereas the edit payload below ends with
            // one.
            string tmp = title + ";" + complexity_level + ";" + parent_id + ";" + renewal_period + ";" + personnal;

            string result = string.Empty;
            try
            {
                var a = await Client.GetStringAsync(string.Format("{0}?{1}={2}&{3}&{5}&json={4}", Uri, TeamPassApiPath, AddAction, category, System.Uri.EscapeDataString(Base64Encode(tmp)), ApiKey));
                var obj = JObject.Parse(a);
                // The new folder's result is read from the second reply property, as for item
                // creation.
                result = (string)obj.Properties().ElementAt(1).Value;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return string.Empty;
            }
            return result;
        }

        public static async Task<string> EditFolder(string folderId, string title, string complexity_level, string renewal_period)
        {
            string category = "folder";
            string tmp = title + ";" + complexity_level + ";" + renewal_period + ";";

            string result = string.Empty;
            try
            {
                // The folder id travels as its own bare query segment before the key, while only
                // the changed fields go base64-encoded in json.
                var a = await Client.GetStringAsync(string.Format("{0}?{1}={2}&{3}&{4}&{6}&json={5}", Uri, TeamPassApiPath, UpdateAction, category, folderId, System.Uri.EscapeDataString(Base64Encode(tmp)), ApiKey));
                var obj = JObject.Parse(a);
                result = (string)obj.Properties().ElementAt(0).Value;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return string.Empty;
            }
            return result;
        }

        public static async Task<string> EditItem(string itemId, string label, string password, string description, string folderId, string login, string email, string url, string[] tags, bool modifiedByAnyOne)
        {
            string category = "item";
            string data = label + ";" + password + ";" + description + ";" + folderId + ";" + login + ";" + email + ";" + url + ";";
            string tagsString = string.Empty;

            foreach (string tag in tags)
                tagsString += tag + ",";

            if (tagsString.Length > 0)
                tagsString = tagsString.Substring(0, tagsString.Length - 1);

            // Same payload layout and encoding as AddItem, so the server reads both with one field
            // order.
            data = System.Uri.EscapeDataString(Base64Encode(data + tagsString + ";" + (modifiedByAnyOne ? "True" : "False")));

            string result = string.Empty;
            try
            {
                // The item id goes in the URL as a bare segment, outside the encoded payload.
                var a = await Client.GetStringAsync(string.Format("{0}?{1}={2}&{3}&{4}&{6}&json={5}", Uri, TeamPassApiPath, UpdateAction, category, itemId, data, ApiKey));
                var obj = JObject.Parse(a);
                result = (string)obj.Properties().ElementAt(1).Value;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return string.Empty;
            }
            return result;
        }

        /// <summary>
        /// Reverses Base64Encode: base64 text back to bytes, then UTF-8 to string; invalid base64
        /// makes Convert throw FormatException.
        /// </summary>
        public static string Base64Decode(string base64EncodedData)
        {
            var base64EncodedBytes = Convert.FromBase64String(base64EncodedData);
            return Encoding.UTF8.GetString(base64EncodedBytes);
        }

        /// <summary>
        /// UTF-8 bytes keep non-ASCII characters in labels or passwords intact before base64 turns
        /// them into query-safe text.
        /// </summary>
        public static string Base64Encode(string text)
        {
            var textBytes = Encoding.UTF8.GetBytes(text);
            return Convert.ToBase64String(textBytes);
        }
    }
}
