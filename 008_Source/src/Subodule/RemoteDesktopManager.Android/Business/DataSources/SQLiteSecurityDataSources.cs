/*
 * Describes SQLite security: groups, users, Windows authentication and security itself are all
 * reported unsupported, while the current user counts as system administrator.
 */
using Android.Util;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
	public class SQLiteSecuritySubDataSource : DatabaseSecuritySubDataSource
	{
		public SQLiteSecuritySubDataSource() 
		{
		}

		public override bool IsSecurityGroupSupported => false;

		public override bool IsSupported => false;

		/// <summary>
		/// A constant true, independent of any user or connection state.
		/// </summary>
		public override bool IsSystemAdministrator => true;

		public override bool IsUserSupported => false;

		public override bool IsWindowsAuthenticationSupported => false;

	}
}
