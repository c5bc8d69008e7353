/*
 * Exposes the offline-cache features through IOfflineService: going offline and back online,
 * clearing or diagnosing a data source's local cache, offline security, offline repository lists,
 * and connection, VPN and macro logging. Every property, and every method that has a statement,
 * forwards straight to the static OfflineManager. As a result the class keeps no state of its own,
 * and any number of instances report the same offline status. This wrapper adds no checks, caching
 * or locking, so any ordering or validation rules come from OfflineManager alone.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using System;
using System.Runtime.CompilerServices;
using System.Security;

namespace Daldevel.RemoteDesktopManager.Services
{
	public class OfflineService : IOfflineService
	{
		public OfflineService()
		{
		}

		/// <summary>
		/// This and the following status properties are expression-bodied, so each read queries
		/// OfflineManager again. Nothing is captured when the service is constructed, so two reads
		/// can differ if the manager's state changes between them.
		/// </summary>
		public bool AllowExport => OfflineManager.AllowExport;

		public bool HasOfflineChanges => OfflineManager.HasOfflineChanges;
		public bool IsOffline => OfflineManager.IsOffline;

		public bool IsOnlineOrWritableOffline => OfflineManager.IsOnlineOrWritableOffline;

		public OfflineMode OfflineMode => OfflineManager.OfflineMode;

		/// <summary>
		/// Returns whatever SecureString OfflineManager.Password yields; this wrapper makes no copy
		/// of it.
		/// </summary>
		public SecureString Password => OfflineManager.Password;

		public string ServiceName => nameof(OfflineService);

		/// <summary>
		/// The default argument asks for read-write offline use, and the bool result comes
		/// unchanged from OfflineManager.AllowOffline for the mode given.
		/// </summary>
		public bool AllowOffline(OfflineMode mode = OfflineMode.AllowReadWrite)
		{
			return OfflineManager.AllowOffline(mode);
		}

		public void ChangeOfflineSecurity(OfflineSecurity offlineSecurity, string offlinePassword, bool promptForPassword)
		{
			OfflineManager.ChangeOfflineSecurity(offlineSecurity, offlinePassword, promptForPassword);
		}

		public void ClearAllOfflineFiles()
		{
			OfflineManager.ClearAllOfflineFiles();
		}

		/// <summary>
		/// report is optional and reaches the manager as null when omitted; the manager alone
		/// decides what, if anything, is reported while clearing.
		/// </summary>
		public bool ClearCache(BaseConnectionDataSource dataSource, Action<string> report = null)
		{
			return OfflineManager.ClearCache(dataSource, report);
		}

		public void ClearOfflineFile(BaseConnectionDataSource connectionDataSource)
		{
			OfflineManager.ClearOfflineFile(connectionDataSource);
		}

		/// <summary>
		/// Named without the Get prefix of the OfflineManager.GetOfflineConnectionString method it
		/// calls; OfflineFileName below follows the same pattern.
		/// </summary>
		public string ConnectionString(BaseConnectionDataSource dataSource)
		{
			return OfflineManager.GetOfflineConnectionString(dataSource);
		}

		public bool DiagnoseOfflineCache(BaseConnectionDataSource dataSource)
		{
			return OfflineManager.DiagnoseOfflineCache(dataSource);
		}

		public bool LoadSecurity(BaseConnectionDataSource dataSource)
		{
			return OfflineManager.LoadSecurity(dataSource);
		}

		/// <summary>
		/// Each Log method passes its info object, or the connection, data-source ID and message,
		/// to the OfflineManager method of the same name, and adds nothing to the entry itself.
		/// </summary>
		public void LogConnectionClosed(LogConnectionClosedInfo logConnectionClosedInfo)
		{
			OfflineManager.LogConnectionClosed(logConnectionClosedInfo);
		}

		public void LogConnectionInformation(Business.Connection connection, string dataSourceID, string message)
		{
			OfflineManager.LogConnectionInformation(connection, dataSourceID, message);
		}

		public void LogConnectionOpened(LogConnectionOpenedInfo logConnectionOpenedInfo)
		{
			OfflineManager.LogConnectionOpened(logConnectionOpenedInfo);
		}

		public void LogCredentialsSentToPlugin(LogCredentialsSentToPluginInfo logCredentialsSentToPluginInfo)
		{
			OfflineManager.LogCredentialsSentToPlugin(logCredentialsSentToPluginInfo);
		}

		public void LogMacroScriptToolExecution(LogMacroScriptToolExecutionInfo logMacroScriptToolExecutionInfo)
		{
			OfflineManager.LogMacroScriptToolExecution(logMacroScriptToolExecutionInfo);
		}

		public void LogVPNClosed(LogVPNClosedInfo logVpnClosedInfo)
		{
			OfflineManager.LogVPNClosed(logVpnClosedInfo);
		}

		public void LogVPNOpened(LogVPNOpenedInfo logVpnOpenedInfo)
		{
			OfflineManager.LogVPNOpened(logVpnOpenedInfo);
		}

		public BaseOfflineEngine GetOfflineEngine(BaseConnectionDataSource dataSource)
		{
			return OfflineManager.GetOfflineEngine(dataSource);
		}

		public RepositoryEntity[] GetOfflineRepositories()
		{
			return OfflineManager.GetOfflineRepositories();
		}

		/// <summary>
		/// Always passes true as the manager's second argument, so callers of this service cannot
		/// choose the other value.
		/// </summary>
		public void GoOffline(BaseConnectionDataSource connectionDataSource)
		{
			OfflineManager.GoOffline(connectionDataSource, true);
		}

		/// <summary>
		/// Takes no exception object, and the bool comes back from
		/// OfflineManager.GoOfflineFromException as is.
		/// </summary>
		public bool GoOfflineFromException()
		{
			return OfflineManager.GoOfflineFromException();
		}

		public void GoOnline()
		{
			OfflineManager.GoOnline();
		}

		public void MergeOfflineChanges()
		{
			
		}

		public string OfflineFileName(BaseConnectionDataSource dataSource)
		{
			return OfflineManager.GetOfflineFileName(dataSource);
		}

		/// <summary>
		/// The size comes back as a long from the manager, with no unit conversion in this wrapper.
		/// </summary>
		public long OfflineFileSize(BaseConnectionDataSource dataSource)
		{
			return OfflineManager.OfflineFileSize(dataSource);
		}

		public bool OfflineModeAvailable(BaseConnectionDataSource connectionDataSource)
		{
			return OfflineManager.OfflineModeAvailable(connectionDataSource);
		}

		public void SaveOfflineRepositories(RepositoryEntity[] entities)
		{
			OfflineManager.SaveOfflineRepositories(entities);
		}

		public void SetUserOverrides(string content)
		{
			OfflineManager.SetUserOverrides(content);
		}

	}
}
