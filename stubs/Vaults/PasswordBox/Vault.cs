// Stands in for the PasswordBox client library's Vault, over the local PasswordBox store (stubs/Vaults/VaultStore.cs):
// signing in checks the user's password.
using System.Linq;
using VaultStandIns;

namespace Daldevel.PasswordBoxManagement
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

        public static Vault Create(string username, string password)
        {
            var store = VaultStore.Find("passwordbox", username);
            if (store == null || !store.CheckPassword(password))
            {
                throw new LoginException(LoginException.FailureReason.LoginError_VaultNotFoundOrAccessDenied, "The vault was not found or access was denied.");
            }

            return new Vault(store);
        }

        public Account GetAccount(string id)
        {
            return Accounts.FirstOrDefault(a => a.Id == id);
        }
    }
}
