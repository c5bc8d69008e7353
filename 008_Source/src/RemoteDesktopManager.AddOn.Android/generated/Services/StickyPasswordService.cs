/*
 * Wraps StickyPasswordManager for account access. Initialize passes the credentials on and reports
 * success as a bool, IsInitialized reads the manager's state, and the account getters forward
 * directly.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.StickyPasswordManagement;
using System;

namespace Daldevel.RemoteDesktopManager.Services
{
	public class StickyPasswordService : IStickyPasswordService
	{
		#region Properties

		public bool IsInitialized => StickyPasswordManager.IsInitialized;

		public string ServiceName => "StickyPassword";

		public Vault Vault => throw new NotImplementedException();

		#endregion

		#region Methods

		public Account GetAccount(long id)
		{
			return StickyPasswordManager.GetAccount(id);
		}

		public Account[] GetAccounts()
		{
			return StickyPasswordManager.GetAccounts();
		}

		/// <summary>
		/// The credentials are handed on as given, and this service keeps no copy of them.
		/// </summary>
		public bool Initialize(string username, string password)
		{
			return StickyPasswordManager.Initialize(username, password);
		}

		#endregion
	}
}
