/*
 * Static helpers and the connection-building pipeline for the server data source.
 * AddConnectionsFromRDMFormat turns wrapped server records into Connection objects in two stages:
 * a bulk decrypt-and-deserialize pass first, then EnsureConnectionLoaded as a one-by-one fallback
 * for records the bulk pass did not finish. Records marked for intelligent-cache reuse are built
 * from metadata alone. The other helpers convert server settings, track which license warnings the
 * user chose to hide, and create the named debug stopwatches that time each stage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
	public partial class RDMSConnectionDataSource
	{
		/// <summary>
		/// Multi-threaded loading is on unless the options disable it. It decides whether
		/// EnsureConnectionLoaded trusts a connection decoded by the bulk pass, and it adds "!" to
		/// the stopwatch names.
		/// </summary>
		private static bool RunMultiThreaded
		{
			get { return !OptionManager.Options.DisableMultiThreadLoading; }
		}

		/// <summary>
		/// Supplies the key the Password property uses to encrypt and decrypt SafePassword.
		/// </summary>
		private static string GetEncryptionKey()
		{
			return "<ENCRYPTION_KEY>";
		}

		/// <summary>
		/// Looks up the ignored-message entry whose DBID is PopupLicenseExpirationKey, then the
		/// data source ID, then the expiration as an eight-digit date. With findOnly, a missing
		/// entry gives null. Otherwise the entries whose DBID starts with the prefix plus this data
		/// source ID are removed, whatever their date, and a new entry is added and returned.
		/// </summary>
		private static IgnoredSystemMessageInfo GetIgnoredSystemMessage(string dataSourceID, DateTime expiration, bool findOnly)
		{
			string id = PopupLicenseExpirationKey + dataSourceID + expiration.ToString("yyyyMMdd");

			foreach (var ignoredMessage in OptionManager.OptionExtension.IgnoredSystemMessageList)
			{
				if (ignoredMessage.DBID == id)
				{
					return ignoredMessage;
				}
			}

			if (findOnly)
			{
				return null;
			}

			OptionManager.OptionExtension.IgnoredSystemMessageList.RemoveAll(message => message.DBID.StartsWith(PopupLicenseExpirationKey + dataSourceID));

			var result = new IgnoredSystemMessageInfo(id);
			OptionManager.OptionExtension.IgnoredSystemMessageList.Add(result);
			return result;
		}

		/// <summary>
		/// Logs only when multi-threaded loading and encryption debugging are both on and the bulk
		/// pass left the record without a Connection. It shows the start of Data, or of Value when
		/// Data is empty, or "(NULL)". For example, a 30-character value is logged as its first 20
		/// characters plus "...". DataUsed reads DATA when Data was set and GROUPVALUE otherwise.
		/// </summary>
		private static void LogEncryptionDebugStatement(Guid id, DatabaseConnectionInformation ci)
		{
            if (RunMultiThreaded)
            {
                if (OptionManager.Options.IsDebugLevel(DebugLevel.Encryption))
                {
                    if (ci.Connection == null)
                    {
                        string part = ci.Data;

                        if (string.IsNullOrEmpty(part))
                        {
                            part = ci.Value;

                            if (string.IsNullOrEmpty(part))
                            {
                                part = @"(NULL)";
                            }
                        }

                        part = part.Length < 20 ? part : part.Substring(0, 20) + "...";

                        LogManager.LogDebug(string.Format("Connection:{0} Type:{1} DataUsed:{2}", id, part, string.IsNullOrEmpty(ci.Data) ? "GROUPVALUE" : "DATA"), DebugLevel.Encryption, false);
                    }
                }
            }
		}

	    /// <summary>
	    /// Connections with IntelligentCacheAction None are counted as created, and those with
	    /// GetFromConnection as updated. Other actions appear in neither count.
	    /// </summary>
	    private static void LogConnectionListResults(List<Connection> results)
	    {
            string debug = "{0} connections created";

            LogManager.LogDebug(DebugStopwatchManager.IndentMessage(debug, results.Count(connection => connection.IntelligentCacheAction == IntelligentCacheAction.None)), DebugLevel.Performance, false);
            LogManager.LogDebug(DebugStopwatchManager.IndentMessage("{0} super intelligent caching connection updated", results.Count(connection => connection.IntelligentCacheAction == IntelligentCacheAction.GetFromConnection)), DebugLevel.Performance, false);
	    }

		/// <summary>
		/// Object keeps a reference back to the wrapper, so a connection decoded from this
		/// information can be written back to the wrapper.
		/// </summary>
		private static DatabaseConnectionInformation ToDatabaseConnectionInformation(RDMOConnectionInfoWrapper wrapper)
		{
			var result = new DatabaseConnectionInformation();

			result.ConnectionID = wrapper.ConnectionInfo.ID;
			result.Value = wrapper.ConnectionInfo.Data;
			result.Object = wrapper;
			result.SecurityGroup = wrapper.ConnectionInfo.SecurityGroup;
			result.AttachmentCount = wrapper.ConnectionInfo.AttachmentCount;
			result.AttachmentPrivateCount = wrapper.ConnectionInfo.AttachmentPrivateCount;
			result.TodoOpenCount = wrapper.ConnectionInfo.TodoOpenCount;
			return result;
		}

		/// <summary>
		/// A null entity gives default settings. When the entity carries a serialized Settings
		/// string, that object is used whole with virtual groups turned off, and the individual
		/// fields are ignored. Otherwise the fields are copied one by one.
		/// </summary>
		private static DataSourceSettings CreateDataSourceSettingsResults(RDMODataSourceSettings settingsEntity)
		{
			if (settingsEntity == null)
			{
				return new DataSourceSettings();
			}

			if (!string.IsNullOrEmpty(settingsEntity.Settings))
			{
				var result = SerializationManager.LoadObjectFromString<DataSourceSettings>(settingsEntity.Settings, false);
                result.AllowVirtualGroups = false;
			    return result;
			}

			var settings = new DataSourceSettings
			{
				DBID = settingsEntity.DBID,
				AllowLogCommentsEditing = settingsEntity.AllowLogCommentsEditing,
				AutoLockOnIdle = settingsEntity.AutoLockOnIdle,
				AutoLockOnMinimize = settingsEntity.AutoLockOnMinimize,
				AutoLockTimeOut = settingsEntity.AutoLockTimeOut,
				ConnectionUnsafePassword = settingsEntity.ConnectionUnsafePassword,
				DisableDragAndDrop = settingsEntity.DisableDragAndDrop,
				DisableToolPassword = settingsEntity.DisableToolPassword,
				DisablePrivateVault = settingsEntity.DisablePrivateVault,
				DisableDataSourcePassword = settingsEntity.DisableDataSourcePassword,
				DisableUserSpecificSettingsPassword = settingsEntity.DisableUserSpecificSettingsPassword,
				ExcludedTypes = settingsEntity.ExcludedTypes,
				HideRegistration = settingsEntity.HideRegistration,
				EnableSynchronizationByNonAdministrators = settingsEntity.EnableSynchronizationByNonAdministrators,
				EnableConnectionAfterExpiration = settingsEntity.EnableConnectionAfterExpiration,
				CheckMinimalVersion = settingsEntity.CheckMinimalVersion,
				Serial = settingsEntity.Serial,
				SystemMessage = settingsEntity.SystemMessage,
				RDMInstallerPath = settingsEntity.RDMInstallerPath,
				RDMMinimalVersion = settingsEntity.RDMMinimalVersion,
				PVMInstallerPath = settingsEntity.PVMInstallerPath,
				PVMMinimalVersion = settingsEntity.PVMMinimalVersion,
				AllowOfflineCaching = settingsEntity.AllowOfflineCaching,
				AllowOfflineMode = settingsEntity.AllowOfflineMode,
				AllowOfflineEdit = settingsEntity.AllowOfflineEdit,
				SecurityProviderName = settingsEntity.SecurityProviderName,
				SecurityProviderSettings = settingsEntity.SecurityProviderSettings,
				AllowAttachments = settingsEntity.AllowAttachments,
				AllowClipboardPassword = settingsEntity.AllowClipboardPassword,
				AllowConnectionLogs = settingsEntity.AllowConnectionLogs,
				AllowConnectionStates = settingsEntity.AllowConnectionStates,
				AllowLocalSpecificSettings = settingsEntity.AllowLocalSpecificSettings,
				AllowRevealPassword = settingsEntity.AllowRevealPassword,
				AllowSendKeyPassword = settingsEntity.AllowSendKeyPassword,
				AllowUserSpecificSettings = settingsEntity.AllowUserSpecificSettings,
				ForceApplicationPasswordWindows = settingsEntity.ForceApplicationPasswordWindows,
				DisableAutoUpdate = settingsEntity.DisableAutoUpdate,
				DisableSharedFavorites = settingsEntity.DisableSharedFavorites,
				PromptForOfflinePassword = settingsEntity.PromptForOfflinePassword,
				DisableLocalPassword = settingsEntity.DisableLocalPassword,
				DisablePasswordVariable = settingsEntity.DisablePasswordVariable,
				DisableSharedPassword = settingsEntity.DisableSharedPassword,
				OfflineModeExpiration = settingsEntity.OfflineModeExpiration,
				PasswordClipboard = settingsEntity.PasswordClipboard,
				PasswordHistory = settingsEntity.PasswordHistory,
				AllowCredentialRepositoryInPrivateVault = settingsEntity.AllowCredentialRepositoryInPrivateVault
			};

			return settings;
		}

	    /// <summary>
	    /// Records that cannot be decoded are left out without an error, so results can be shorter
	    /// than the input. Results are added in input order.
	    /// </summary>
	    private void AddConnectionsFromRDMFormat(IEnumerable<RDMOConnectionInfoWrapper> connectionDatabaseFormat, List<Connection> results)
		{
            using (var stopwatchInitConnections = InitConnectionsBuildingDatabaseConnectionListStopWatch())
            {
                using (var stopwatchNxLoading = InitConnectionsNxLoadingStopWatch(stopwatchInitConnections))
                {
                    using (var stopwatchInitConnectionsJsonDeserializeDecript = InitConnectionsJsonDeserializeDecriptStopWatch(stopwatchInitConnections))
                    {
                        //Put the database formatted connect info columns into a list of class (DatabaseConnectionInformation) with simple structure
                        var databaseConnections = connectionDatabaseFormat.Select(ToDatabaseConnectionInformation).ToList();

                        //Automatically deserialiaze the json data and descrypt it if needed
                        var nxConnections = DatabaseConnectionInformation.DecryptAndDeserializeData(this, databaseConnections);

                        // Copying the bulk result into the wrapper lets EnsureConnectionLoaded
                        // skip records that are already decoded.
                        foreach (var ci in databaseConnections)
                        {
                            var wrapper = (RDMOConnectionInfoWrapper)ci.Object;
                            wrapper.Connection = ci.Connection;

                            var connectionInfo = wrapper.ConnectionInfo;
                            Connection nxConnection;

                            // A record with no data and the GetFromConnection action is built from
                            // its metadata alone (ID, security group, name, group and type),
                            // without decrypting anything.
                            if (string.IsNullOrEmpty(ci.Data) && connectionInfo.IntelligentCacheAction == IntelligentCacheAction.GetFromConnection)
                            {
                                nxConnection = new Connection();
                                nxConnection.ID = connectionInfo.ID;
                                nxConnection.SecurityGroup = connectionInfo.SecurityGroup?.ToString();
                                nxConnection.Name = connectionInfo.MetaData.Name;
                                nxConnection.Group = connectionInfo.MetaData.Group;
                                nxConnection.ConnectionType = connectionInfo.MetaData.ConnectionType;
                                nxConnection.IntelligentCacheAction = connectionInfo.IntelligentCacheAction;

                                results.Add(nxConnection);
                                continue;
                            }

                            //Logs only if OptionManager.Options.IsDebugLevel((DebugLevel.Encryption))
                            LogEncryptionDebugStatement(connectionInfo.ID, ci);

                            if (EnsureConnectionLoaded(wrapper, stopwatchNxLoading, stopwatchInitConnectionsJsonDeserializeDecript))
                            {
                                nxConnection = wrapper.Connection;

                                if (nxConnection != null)
                                {
                                    // The server record's ID and security group always overwrite
                                    // the decoded values. Name and group do so only when the
                                    // metadata has them.
                                    nxConnection.ID = connectionInfo.ID;
                                    nxConnection.SecurityGroup = connectionInfo.SecurityGroup?.ToString();

                                    if (!string.IsNullOrEmpty(connectionInfo.MetaData.Name))
                                    {
                                        nxConnection.Name = connectionInfo.MetaData.Name;
                                    }

                                    if (!string.IsNullOrEmpty(connectionInfo.MetaData.Group))
                                    {
                                        nxConnection.Group = connectionInfo.MetaData.Group;
                                    }

                                    nxConnection.IntelligentCacheAction = connectionInfo.IntelligentCacheAction;

                                    results.Add(nxConnection);
                                }
                            }
                        }
                    }
                }
            }
		}

        /// <summary>
        /// Returns true at once when multi-threaded loading is on and the bulk pass produced a
        /// connection. Otherwise it decrypts and deserializes the record again on this thread,
        /// timing each step, and writes the result back to the wrapper. Empty decrypted data or a
        /// null connection returns false. With multi-threading off, the record is decoded here even
        /// when the bulk pass already produced a connection.
        /// </summary>
        private bool EnsureConnectionLoaded(RDMOConnectionInfoWrapper wrapper, DebugStopwatch stopwatchNxLoading, DebugStopwatch stopwatchInitConnectionsJsonDeserializeDecript)
        {
            if (!RunMultiThreaded || wrapper.Connection == null)
            {
                // Only records the bulk pass left undone are logged, and only with encryption
                // debugging on.
                var logNotDone = wrapper.Connection == null && OptionManager.Options.IsDebugLevel(DebugLevel.Encryption);

                var connectionInformation = ToDatabaseConnectionInformation(wrapper);

                stopwatchInitConnectionsJsonDeserializeDecript.Run(false);
                connectionInformation.DecryptData(this, false);
                stopwatchInitConnectionsJsonDeserializeDecript.Pause();

                if (logNotDone)
                {
                    LogManager.LogDebug(string.Format(@"WAITER INIT Trying to Decrypt and Deserialize ({0})", string.IsNullOrEmpty(connectionInformation.Data) ? @"NOT DONE" : @"DONE"), DebugLevel.Encryption, false);
                }

                if (string.IsNullOrEmpty(connectionInformation.Data))
                {
                    return false;
                }

                stopwatchNxLoading.Run(false);
                connectionInformation.DeserializeData(false);
                ((RDMOConnectionInfoWrapper)connectionInformation.Object).Connection = connectionInformation.Connection;
                stopwatchNxLoading.Pause();

                if (logNotDone)
                {
                    LogManager.LogDebug(string.Format(@"Is Decrypt and Deserialize done ? (RESULT: {0})", wrapper.Connection == null ? @"NOT DONE" : @"DONE"), DebugLevel.Encryption, false);
                }

                if (wrapper.Connection == null)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// These factories name the stopwatches for the stages of GetConnections. The two child
        /// stopwatches sit under the building stopwatch and are run and paused per record in
        /// EnsureConnectionLoaded.
        /// </summary>
        private static DebugStopwatch CreateGetConnectionsStopWatch()
        {
            return DebugStopwatchManager.Create("RDMS.RDM.Business.DataSources.RDMSConnectionDataSource.GetConnections", true, ProfilerLevel.Debug);
        }

        private static DebugStopwatch CreateGetConnectionsToConnectionStopWatch()
        {
            return DebugStopwatchManager.Create("RDMS.RDM.Business.DataSources.RDMSConnectionDataSource.GetConnections.ToConnection", true, ProfilerLevel.Debug);
        }

        private static DebugStopwatch InitConnectionsNxLoadingStopWatch(DebugStopwatch parentStopwatch)
        {
            // A trailing "!" marks timings taken with multi-threaded loading on.
            string stopWatch1 = "RDMS.RDM.Business.DataSources.RDMSConnectionDataSource.WaitingForThreadIDwasted!" + (RunMultiThreaded ? "!" : string.Empty);
            return DebugStopwatchManager.Create(stopWatch1, parentStopwatch, false, false, ProfilerLevel.Debug);
        }

        private static DebugStopwatch InitConnectionsJsonDeserializeDecriptStopWatch(DebugStopwatch parentStopwatch)
        {
            string stopWatch1 = "RDMS.RDM.Business.DataSources.RDMSConnectionDataSource.SharingResources_GetConnections[JsonHeavy]" + (RunMultiThreaded ? "!" : string.Empty);
            return DebugStopwatchManager.Create(stopWatch1, parentStopwatch, false, false, ProfilerLevel.Debug);
        }

        private static DebugStopwatch InitConnectionsBuildingDatabaseConnectionListStopWatch()
        {
            string debugNameTime = "RDMS.RDM.Business.DataSources.RDMSConnectionDataSource.InitConnections.Building DBConnection";
            return DebugStopwatchManager.Create(debugNameTime, true, ProfilerLevel.Debug);
        }

        /// <summary>
        /// Pairs a server record with its decoded Connection while the list is built. Clear drops
        /// both once GetConnections has its result.
        /// </summary>
        private class RDMOConnectionInfoWrapper
        {
            public Connection Connection { get; set; }

            public RDMOConnectionInfo ConnectionInfo { get; set; }

            public void Clear()
            {
                ConnectionInfo = null;
                Connection = null;
            }
        }
    }
}
