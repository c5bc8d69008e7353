/*
 * Gives the rest of the program OnePassword keychain, entry and vault access through
 * IOnePasswordService by forwarding each call to the static OnePasswordManager, with no state held
 * in the instance.
 */
using System.Runtime.CompilerServices;
using Android.Accounts;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using OnePasswordManagement;

namespace Daldevel.RemoteDesktopManager.Services
{
	public class OnePasswordService : IOnePasswordService
	{
		public OnePasswordService()
		{
		}

		public string ServiceName => nameof(OnePasswordService);

		/// <summary>
		/// Three overloads open a Keychain: by database name, by name plus password, or from a
		/// CredentialsConnection. The caller's argument types pick the overload, and all three
		/// return what OnePasswordManager returns.
		/// </summary>
		public Keychain GetKeyChain(string databaseName)
		{
			return OnePasswordManager.GetKeyChain(databaseName);
		}

		public Keychain GetKeyChain(string databaseName, string password)
		{
			return OnePasswordManager.GetKeyChain(databaseName, password);
		}

		public Keychain GetKeyChain(CredentialsConnection credentialsConnection)
		{
			return OnePasswordManager.GetKeyChain(credentialsConnection);
		}

		public KeychainItem SelectOnePasswordEntry(CredentialsConnection credentialConnection)
		{
			return OnePasswordManager.SelectOnePasswordEntry(credentialConnection);
		}

		/// <summary>
		/// Returns the manager's success flag. Vaults below is read from OnePasswordManager on each
		/// access, so this service never caches it.
		/// </summary>
		public bool Initialize(string username, string password, string accountKey, string uuid, OnePasswordWebEndpoint endpoint)
		{
			return OnePasswordManager.Initialize(username, password, accountKey, uuid, endpoint);
		}

		public OnePassword.Vault[] Vaults => OnePasswordManager.Vaults;
	}
}
