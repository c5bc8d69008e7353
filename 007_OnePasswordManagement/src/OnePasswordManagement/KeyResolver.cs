using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace OnePasswordManagement
{
    /// <summary>
    /// Finds the encryption key of an item in the keychain's key file (default/1password.keychain/encryptionKeys.js):
    /// by the item's keyID, else by its securityLevel.
    /// </summary>
    public class KeyResolver
    {
        private readonly string _folder;
        private JObject _keys;

        public KeyResolver(string folder)
        {
            _folder = folder;
        }

        public JObject Resolve(JObject storedItem)
        {
            if (_keys == null)
            {
                _keys = JObject.Parse(File.ReadAllText(Path.Combine(_folder, "default", "1password.keychain", "encryptionKeys.js")));
            }

            var identifier = (string)storedItem["keyID"] ?? (string)_keys[(string)storedItem["securityLevel"] ?? ""];
            var key = ((IEnumerable<JToken>)_keys["list"] ?? Enumerable.Empty<JToken>())
                .FirstOrDefault(k => (string)k["identifier"] == identifier);
            if (key == null)
            {
                throw new KeyNotFoundException($"No encryption key found for item {(string)storedItem["uuid"]}.");
            }
            return (JObject)key;
        }
    }
}
