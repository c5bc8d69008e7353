using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using OnePasswordManagement;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Opens 1Password keychain folders and reads their items into credentials.
    /// </summary>
    public static class OnePasswordManager
    {
        private static readonly Dictionary<string, Keychain> Keychains = new Dictionary<string, Keychain>(StringComparer.OrdinalIgnoreCase);

        public static OnePassword.Vault[] Vaults { get; private set; } = new OnePassword.Vault[0];

        public static Keychain GetKeyChain(string databaseName)
        {
            Keychain keychain;
            return databaseName != null && Keychains.TryGetValue(databaseName, out keychain) ? keychain : null;
        }

        public static Keychain GetKeyChain(string databaseName, string password)
        {
            var keychain = new Keychain(databaseName, password);
            Keychains[databaseName] = keychain;
            return keychain;
        }

        public static Keychain GetKeyChain(CredentialsConnection credentialsConnection)
        {
            if (string.IsNullOrEmpty(credentialsConnection.OnePasswordDatabase))
            {
                return null;
            }

            return string.IsNullOrEmpty(credentialsConnection.OnePasswordMasterPassword)
                ? GetKeyChain(credentialsConnection.OnePasswordDatabase)
                : GetKeyChain(credentialsConnection.OnePasswordDatabase, credentialsConnection.OnePasswordMasterPassword);
        }

        /// <summary>
        /// Finds the credential's item (by id, else by name) and copies its user name and password into the credential.
        /// </summary>
        public static KeychainItem SelectOnePasswordEntry(CredentialsConnection credentialConnection)
        {
            var keychain = GetKeyChain(credentialConnection);
            if (keychain == null)
            {
                return null;
            }

            KeychainItem item;
            if (!keychain.TryGetItem(credentialConnection.OnePasswordEntry ?? string.Empty, out item))
            {
                item = keychain.FindByName(credentialConnection.OnePasswordEntry ?? string.Empty).FirstOrDefault(i => !i.IsFolder);
            }

            if (item == null)
            {
                return null;
            }

            var content = item.GetContent();
            credentialConnection.UserName = (string)content["username"] ?? FieldValue(content, "username");
            credentialConnection.Password = (string)content["password"] ?? FieldValue(content, "password");
            return item;
        }

        /// <summary>
        /// Signs in to a 1Password online account; the online service is not available here, so no vault is opened.
        /// </summary>
        public static bool Initialize(string username, string password, string accountKey, string uuid, OnePasswordWebEndpoint endpoint)
        {
            Vaults = new OnePassword.Vault[0];
            return false;
        }

        private static string FieldValue(Newtonsoft.Json.Linq.JObject content, string designation)
        {
            var fields = content["fields"] as Newtonsoft.Json.Linq.JArray;
            var field = fields?.FirstOrDefault(f => (string)f["designation"] == designation);
            return field == null ? null : (string)field["value"];
        }
    }
}
