/*
 * Reads a 1Password keychain's item index from a folder and exposes the items with filters for
 * lookup. One KeychainItem is built per entry in automatic.json, each sharing the same loader,
 * decrypter, key resolver and the GetById callback. Items are indexed by ID, ignoring case, and
 * queries filter that set lazily.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace OnePasswordManagement
{
    public class Keychain : IEnumerable<KeychainItem>
    {
        private readonly KeychainItemDecrypter _decrypter;
        private readonly Dictionary<string, KeychainItem> _items;
        private readonly KeyResolver _keyResolver;
        private readonly KeychainItemLoader _keychainItemLoader;

        public Keychain(string folder, string password)
        {
            _keyResolver = new KeyResolver(folder);
            _keychainItemLoader = new KeychainItemLoader(folder);
            _decrypter = new KeychainItemDecrypter(password);

            // ToDictionary forces the lazy header read here; a repeated ID, even differing only in
            // case, throws ArgumentException.
            _items = GetItems(folder).ToDictionary(i => i.Id, StringComparer.OrdinalIgnoreCase);
            // GetById reads _items, which is assigned only once ToDictionary finishes, so Folder
            // is touched here, after every item is indexed.
            foreach (var item in _items.Values)
            {
                var folder1 = item.Folder;
            }
        }

        public int Count => _items.Count;

        public string Folder => _keychainItemLoader.Folder;


        public KeychainItem this[string id]
        {
            get
            {
                // Unlike TryGetItem, a missing ID throws instead of returning false.
                if (!_items.TryGetValue(id, out var storedItem))
                {
                    throw new KeyNotFoundException($"No item exists with ID {id}.");
                }
                return storedItem;
            }
        }

        public IEnumerable<KeychainItem> All()
        {
            // Excludes folders and deleted entries; enumerating the keychain directly yields both.
            return _items.Values.Where(i => !i.IsFolder && !i.IsDeleted);
        }

        public IEnumerable<KeychainItem> Deleted()
        {
            return _items.Values.Where(i => !i.IsFolder && i.IsDeleted);
        }

        /// <summary>
        /// Folders are not filtered out here, only deleted items; the match ignores case under the
        /// invariant culture.
        /// </summary>
        public IEnumerable<KeychainItem> FindByName(string name)
        {
            return _items.Values.Where(i =>
                string.Compare(i.Name, name, true, CultureInfo.InvariantCulture) == 0 && !i.IsDeleted);
        }

        public IEnumerable<KeychainItem> FindByType(string type)
        {
            return _items.Values.Where(i => string.Compare(i.Type, type, true, CultureInfo.InvariantCulture) == 0 && !i.IsDeleted);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _items.Values.GetEnumerator();
        }

        public IEnumerator<KeychainItem> GetEnumerator()
        {
            return _items.Values.GetEnumerator();
        }

        public IEnumerable<KeychainItem> RootFolders()
        {
            var items = FindByType("system.folder.Regular");
            // A regular folder with a null Folder has no parent, so it sits at the top level.
            return items.Where(i => i.Folder == null);
        }

        public bool TryGetItem(string id, out KeychainItem item)
        {
            return _items.TryGetValue(id, out item);
        }

        public IEnumerable<KeychainItem> Unassigned()
        {
            // Built on All, so folders and deleted items never appear.
            return All().Where(i => i.Folder == null);
        }

        /// <summary>
        /// Handed to every KeychainItem as its lookup; returns null for an unknown ID rather than
        /// throwing.
        /// </summary>
        private KeychainItem GetById(string id)
        {
            TryGetItem(id, out var item);
            return item;
        }

        private IEnumerable<StoredItemHeader> GetHeaders(string folder)
        {
            var f = JArray.Parse(File.ReadAllText(Path.Combine(folder, $"default{Path.DirectorySeparatorChar}1password.keychain{Path.DirectorySeparatorChar}automatic.json")));
            // Each entry is a positional array; index 6 is not read, and an item counts as deleted
            // only when index 7 is exactly "Y".
            foreach (JArray field in f)
            {
                var item = new StoredItemHeader
                {
                    Id = (string)field[0],
                    Type = (string)field[1],
                    Name = (string)field[2],
                    Location = (string)field[3],
                    UpdatedAt = (int)field[4],
                    FolderId = (string)field[5],
                    IsDeleted = (string)field[7] == "Y"
                };

                yield return item;
            }
        }

        private IEnumerable<KeychainItem> GetItems(string folder)
        {
            return GetHeaders(folder).Select(i => new KeychainItem(i, _keychainItemLoader,_decrypter,_keyResolver, GetById));
        }
    }
}
