// Stands in for the Zoho Vault client library's Vault, over the local Zoho Vault store (stubs/Vaults/VaultStore.cs):
// opening it checks the user's password, then the passphrase that unlocks the user's secrets.
using System;
using System.Linq;
using System.Security.Authentication;
using VaultStandIns;

namespace Daldevel.ZohoVaultManagement
{
    public class Vault
    {
        private Vault(VaultStore store)
        {
            Accounts = store.Accounts.Select(a => new Account
            {
                Id = (string)a["id"], Name = (string)a["name"], Username = (string)a["username"], Password = (string)a["password"], Url = (string)a["url"]
            }).ToArray();
        }

        public Account[] Accounts { get; }

        public static Vault Open(string username, string password, string passphrase)
        {
            var store = VaultStore.Find("zohovault", username);
            if (store == null || !store.CheckPassword(password))
            {
                throw new AuthenticationException("Invalid Zoho user name or password.");
            }

            if (!store.CheckPassphrase(passphrase))
            {
                throw new AuthenticationException("Invalid Zoho Vault passphrase.");
            }

            return new Vault(store);
        }
    }
}
