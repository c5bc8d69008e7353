// Stands in for the Sticky Password client library's Vault, over the local Sticky Password store
// (stubs/Vaults/VaultStore.cs): opening it checks the user's password.
using System;
using System.Linq;
using System.Security.Authentication;
using VaultStandIns;

namespace Daldevel.StickyPasswordManagement
{
    public class Vault
    {
        private Vault(VaultStore store)
        {
            Accounts = store.Accounts.Select(a => new Account
            {
                Id = (long)a["id"], Name = (string)a["name"], Username = (string)a["username"], Password = (string)a["password"], Url = (string)a["url"]
            }).ToArray();
        }

        public Account[] Accounts { get; }

        /// <summary>Opens the user's vault; the service and site names say which client asks.</summary>
        public static Vault Open(string username, string password, string serviceName, string siteName)
        {
            var store = VaultStore.Find("stickypassword", username);
            if (store == null || !store.CheckPassword(password))
            {
                throw new AuthenticationException("Invalid Sticky Password user name or password.");
            }

            return new Vault(store);
        }
    }
}
