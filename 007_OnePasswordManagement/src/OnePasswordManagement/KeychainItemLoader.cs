using System.IO;
using Newtonsoft.Json.Linq;

namespace OnePasswordManagement
{
    /// <summary>
    /// Reads an item's stored record, the file default/1password.keychain/&lt;id&gt;.1password of the keychain folder.
    /// </summary>
    public class KeychainItemLoader
    {
        public KeychainItemLoader(string folder)
        {
            Folder = folder;
        }

        public string Folder { get; }

        public JObject Load(string id)
        {
            return JObject.Parse(File.ReadAllText(Path.Combine(Folder, "default", "1password.keychain", id + ".1password")));
        }
    }
}
