// Stands in for the LastPass client library's Vault, over the local LastPass store (stubs/Vaults/VaultStore.cs):
// signing in checks the user's password, then the authenticator code or the Yubikey when the user has one; the
// session it hands back opens the vault again without the second factor until it is logged out.
using System;
using System.Collections.Generic;
using System.Linq;
using VaultStandIns;

namespace LastPassManagement
{
    public class Vault
    {
        private const string Vendor = "lastpass";
        private static readonly Dictionary<string, Session> Sessions = new Dictionary<string, Session>();

        private Vault(VaultStore store)
        {
            Accounts = store.Accounts.Select(a => new Account
            {
                Id = (string)a["id"], Name = (string)a["name"], Username = (string)a["username"], Password = (string)a["password"],
                Url = (string)a["url"], Group = (string)a["group"]
            }).ToArray();
        }

        public Account[] Accounts { get; }

        public static Vault Create(string username, string password, string mobileUUID, TwoFactorAuthenticatorOptions options, ref Session session)
        {
            var store = SignIn(username, password);
            if (store.AuthenticatorSecret != null
                && (options == null || options.Key != VaultStore.AuthenticatorCode(store.AuthenticatorSecret)))
            {
                throw new LoginException(LoginException.FailureReason.InvalidGoogleAuthenticatorCode, "The authenticator code is required or wrong.");
            }

            if (store.YubikeyId != null
                && (options == null || options.Key == null || options.Key.Length <= store.YubikeyId.Length || !options.Key.StartsWith(store.YubikeyId, StringComparison.Ordinal)))
            {
                throw new LoginException(LoginException.FailureReason.InvalidYubikeyCode, "The Yubikey code is required or wrong.");
            }

            session = new Session(Guid.NewGuid().ToString("N"), username);
            lock (Sessions)
            {
                Sessions[session.Id] = session;
            }

            return new Vault(store);
        }

        /// <summary>Opens the vault in a session that is still signed in; null when the session is over.</summary>
        public static Vault Create(Session session, string username, string password)
        {
            lock (Sessions)
            {
                if (session == null || !Sessions.ContainsKey(session.Id) || !string.Equals(session.UserName, username, StringComparison.OrdinalIgnoreCase))
                {
                    return null;
                }
            }

            return new Vault(SignIn(username, password));
        }

        public static void Logout(Session session)
        {
            lock (Sessions)
            {
                Sessions.Remove(session.Id);
            }
        }

        public Account GetAccount(string id)
        {
            return Accounts.FirstOrDefault(a => a.Id == id);
        }

        private static VaultStore SignIn(string username, string password)
        {
            var store = VaultStore.Find(Vendor, username);
            if (store == null)
            {
                throw new LoginException(LoginException.FailureReason.InvalidUserName, "Unknown user.");
            }

            if (!store.CheckPassword(password))
            {
                throw new LoginException(LoginException.FailureReason.InvalidPassword, "Wrong password.");
            }

            return store;
        }
    }
}
