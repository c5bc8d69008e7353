using System;
using Newtonsoft.Json.Linq;

namespace OnePasswordManagement
{
    /// <summary>
    /// An item or folder of a keychain: its header, its parent folder and its decrypted content.
    /// </summary>
    public class KeychainItem
    {
        private readonly KeychainItemDecrypter _decrypter;
        private readonly Func<string, KeychainItem> _getById;
        private readonly StoredItemHeader _header;
        private readonly KeyResolver _keyResolver;
        private readonly KeychainItemLoader _loader;
        private KeychainItem _folder;
        private bool _folderResolved;

        public KeychainItem(StoredItemHeader header, KeychainItemLoader loader, KeychainItemDecrypter decrypter, KeyResolver keyResolver, Func<string, KeychainItem> getById)
        {
            _header = header;
            _loader = loader;
            _decrypter = decrypter;
            _keyResolver = keyResolver;
            _getById = getById;
        }

        public string Id => _header.Id;

        public string Name => _header.Name;

        public string Type => _header.Type;

        public bool IsFolder => Type != null && Type.StartsWith("system.folder.", StringComparison.OrdinalIgnoreCase);

        public bool IsDeleted => _header.IsDeleted;

        public KeychainItem Folder
        {
            get
            {
                if (!_folderResolved)
                {
                    _folder = string.IsNullOrEmpty(_header.FolderId) ? null : _getById(_header.FolderId);
                    _folderResolved = true;
                }
                return _folder;
            }
        }

        public JObject GetContent()
        {
            var storedItem = _loader.Load(Id);
            return _decrypter.Decrypt(storedItem, _keyResolver.Resolve(storedItem));
        }
    }
}
