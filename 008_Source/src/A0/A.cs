/*
 * Keeps two shared static lists of per-connection overrides, one local and one global, and turns
 * each into a compressed Base64 string and back. Editing goes through ConfigOverride, which shows
 * a view picked by connection type and hands the result to SetConnectionOverride. That method
 * replaces any entry with the same connection ID in the chosen list, then writes the whole list
 * out. The global list goes to the option extension, and the local list goes to the data source
 * and the offline store. GetConnectionOverride takes the first match from each list and chooses
 * between them by mode and data source settings.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using System;
using System.Collections.Generic;

using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Commun;

namespace Daldevel.RemoteDesktopManager.Managers
{
	internal static partial class OverrideManager
	{
		private static List<BaseConnectionOverride> m_globalConnectionOverrides = new List<BaseConnectionOverride>();
		private static List<BaseConnectionOverride> m_localConnectionOverrides = new List<BaseConnectionOverride>();

		public static bool IsOverrideAvailable => ConnectionOverrideContext.IsOverrideAvailable;

		public static string GlobalOverrideString
		{
			get
			{
				// An empty list gives an empty string rather than a serialized empty saver, so
				// feeding this value back to the setter simply clears the list.
				if (m_globalConnectionOverrides.Count == 0)
				{
					return string.Empty;
				}
				return CompressionUtils.CompressStringBase64(SerializationManager.SaveObjectToString(new ConnectionOverrideSaver(m_globalConnectionOverrides)));
			}
			set
			{
				// The list is cleared before anything is parsed, so an empty value or unreadable
				// content leaves no global overrides.
				m_globalConnectionOverrides.Clear();

				if (string.IsNullOrEmpty(value))
					return;

				string xml = value;
				// Both plain XML and the compressed form made by the getter are accepted; if
				// decompression throws, the error is swallowed and the original string goes on to
				// deserialization.
				try
				{
					if (!SerializationUtils.IsXml(xml))
						xml = CompressionUtils.DecompressBase64AsString(xml);
				}
				catch
				{ }


				ConnectionOverrideSaver connectionSaver;
				// A parse failure is logged and replaced by an empty saver, so a corrupt value
				// empties the list instead of throwing to the caller.
				try
				{
					connectionSaver = SerializationManager.LoadObjectFromString<ConnectionOverrideSaver>(xml, true);
				}
				catch (Exception ex)
				{
					LogManager.LogSilentError(ex);

					connectionSaver = new ConnectionOverrideSaver();
				}

				connectionSaver.Fill(m_globalConnectionOverrides);
			}
		}

		public static bool CanEditLocalOverride
		{
			get
			{
                // This is false without a data source. Otherwise it needs user-override support
                // from the data source's security, and when offline it also needs offline editing
                // to be allowed.
                if (ConnectionManager.DataSource == null)
                    return false;

                if (ConnectionManager.DataSource.Security.IsConnectionUserOverrideSupported)
                {
					return OfflineManager.IsOffline ? OfflineManager.AllowOfflineEdit : true;
                }
                return false;


            }
		}


		public static string LocalOverrideString
		{
			get
			{
				if (m_localConnectionOverrides.Count == 0)
				{
					return string.Empty;
				}
				return CompressionUtils.CompressStringBase64(SerializationManager.SaveObjectToString(new ConnectionOverrideSaver(m_localConnectionOverrides)));
			}
			set
			{
				// Before parsing, the raw value (even null or empty) is handed to the offline
				// service, and a non-empty value is also cached on the data source security.
				m_localConnectionOverrides.Clear();
				OfflineService.SetUserOverrides(value);
				if (!string.IsNullOrEmpty(value))
				{
					DataSourceManager.DataSource.Security.SetCachedUserOverrides(value);
				}
				if (string.IsNullOrEmpty(value))
					return;

				// This follows the same decode-then-deserialize path as the global setter, with
				// the same fallback to an empty list.
				try
				{
					if (!SerializationManager.IsXml(value))
						value = CompressionUtils.DecompressBase64AsString(value);
				}
				catch
				{ }


				ConnectionOverrideSaver connectionSaver;
				try
				{
					connectionSaver = SerializationManager.LoadObjectFromString<ConnectionOverrideSaver>(value, true);
				}
				catch (Exception ex)
				{
					LogManager.LogSilentError(ex);

					connectionSaver = new ConnectionOverrideSaver();
				}

				connectionSaver.Fill(m_localConnectionOverrides);
			}
		}

		public static bool IsConnectionUserOverrideSupported => ConnectionManager.DataSource.Security.IsConnectionUserOverrideSupported;

		/// <summary>
		/// A null connection is ignored. Existing entries for the connection are removed first, so
		/// a null or IsEmpty override just deletes the current one. Any mode other than Local,
		/// including LocalThenGlobal, targets the global list.
		/// </summary>
		public static void SetConnectionOverride(Connection connection, BaseConnectionOverride connectionOverride, OverrideMode overrideMode)
		{
			if (connection == null)
				return;


			if (overrideMode == OverrideMode.Local)
			{
				RemoveOverride(connection.ID, m_localConnectionOverrides);

				if (connectionOverride != null && !connectionOverride.IsEmpty)
				{
					connectionOverride.ConnectionID = connection.ID;
					m_localConnectionOverrides.Add(connectionOverride);
				}

				SaveLocalOverride();
			}
			else
			{
				RemoveOverride(connection.ID, m_globalConnectionOverrides);

				if (connectionOverride != null && !connectionOverride.IsEmpty)
				{
					connectionOverride.ConnectionID = connection.ID;
					m_globalConnectionOverrides.Add(connectionOverride);
				}

				SaveGlobalOverride();
			}


		}

		public static void ApplyConnectionOverride(Connection connection, OverrideMode overrideMode, bool defaultValue)
		{
			// Connections with DisableUserSpecificSettings are left untouched, and defaultValue is
			// passed on to ApplyOverride unchanged.
			if (connection == null || connection.DisableUserSpecificSettings)
				return;

			var overrided = GetConnectionOverride(connection, overrideMode);
			if (overrided == null)
				return;

			connection.ApplyOverride(overrided, defaultValue);
		}

        public static void ConfigOverride(Connection connection, OverrideMode overrideMode)
        {
            var connectionOverride = GetConnectionOverride(connection, overrideMode);
	        // Only Local and Global map to a single level; every other mode leaves LocalAndGlobal.
	        ConnectionOverrideMode overrideLevel = ConnectionOverrideMode.LocalAndGlobal;
	        switch (overrideMode)
	        {
		        case OverrideMode.Local:
			        overrideLevel = ConnectionOverrideMode.Local;
			        break;
		        case OverrideMode.Global: 
			        overrideLevel = ConnectionOverrideMode.Global;
			        break;
	        }

	        switch (connection.ConnectionType)
	        {
		        case ConnectionType.Group:
			        var override_O = UIService.ShowGroupOverrideView(connection, connectionOverride, overrideLevel);
					// A null result from a view means nothing is saved and the refresh at the end
					// is skipped.
					if (override_O == null)
						return;

					SetConnectionOverride(connection, override_O, overrideMode);
					
			        break;
		        case ConnectionType.Credential:
			        // An existing credential override is forced to OverrideCredential. If it
			        // points to a credentials connection, that connection's credentials are copied
			        // inline and the link and ID are cleared. These changes are made to the stored
			        // list object before the view is shown.
			        if (connectionOverride == null)
			        {
				        connectionOverride = new BaseConnectionOverride();
					}
			        else
			        {
				        connectionOverride.OverrideCredential = true;
			        }
			        if (connectionOverride.OverrideCredential)
			        {
				        if (connectionOverride.CredentialsConnection != null)
				        {
					        connectionOverride.CredentialConnectionID = "";
					        connectionOverride.Credentials = connectionOverride.CredentialsConnection.Credentials;
					        connectionOverride.CredentialsConnection = null;
						}
					}

			        var override_A = UIService.ShowCredentialOverrideView(connection, connectionOverride, overrideLevel);
					if (override_A == null)
						return;

					SetConnectionOverride(connection, override_A, overrideMode);

					break;
		        case ConnectionType.Data:
					var gateway = UIService.ShowDataEntryOverrideView(connection, connectionOverride, overrideLevel);
					if (gateway == null)
						return;

					SetConnectionOverride(connection, gateway, overrideMode);

					break;
				default:
					var ov = UIService.ShowConnectionOverrideView(connection, connectionOverride, overrideLevel);
					if (ov == null)
						return;

					SetConnectionOverride(connection, ov, overrideMode);

					break;
			}

			// The connection list is refreshed only after a change has been saved.
			ActionService.RefreshConnections(true, true);
		}

		/// <summary>
		/// Each list is searched for its first entry with the connection's ID. For LocalThenGlobal,
		/// the local entry is used only if AllowUserSpecificSettings is set; otherwise the global
		/// one (possibly null) is returned if AllowLocalSpecificSettings is set. Example: with a
		/// local entry, AllowUserSpecificSettings false and AllowLocalSpecificSettings true, the
		/// global entry is returned.
		/// </summary>
		public static BaseConnectionOverride GetConnectionOverride(Connection connection, OverrideMode overrideMode)
		{
			if (connection == null)
				return null;


			BaseConnectionOverride local = null;
			BaseConnectionOverride global = null;
			foreach (var old in m_localConnectionOverrides)
			{
				if (old.ConnectionID == connection.ID)
				{
					local = old;
					break;
				}
			}
			foreach (var old in m_globalConnectionOverrides)
			{
				if (old.ConnectionID == connection.ID)
				{
					global = old;
					break;
				}
			}

			switch (overrideMode)
			{
				case OverrideMode.Local:
					return local;
				case OverrideMode.Global:
					return global;
				case OverrideMode.LocalThenGlobal:
					if (local != null)
					{
						if (ConnectionManager.DataSourceSettings.AllowUserSpecificSettings)
							return local;
					}

					if (ConnectionManager.DataSourceSettings.AllowLocalSpecificSettings)
						return global;

					return null;
				default:
					return null;
			}
		}

		/// <summary>
		/// This reports what is stored in each list, ignoring the data source settings. Example: an
		/// entry only in the local list gives Local, and entries in both give Both.
		/// </summary>
		public static ConnectionSettingOverrideMode GetConnectionOverrideMode(Connection connection)
		{
			BaseConnectionOverride local = null;
			BaseConnectionOverride global = null;
			ConnectionSettingOverrideMode retVal;
			foreach (var old in m_localConnectionOverrides)
			{
				if (old.ConnectionID == connection.ID)
				{
					local = old;
					break;
				}
			}
			foreach (var old in m_globalConnectionOverrides)
			{
				if (old.ConnectionID == connection.ID)
				{
					global = old;
					break;
				}
			}
			if (local != null && global != null)
			{
				retVal = ConnectionSettingOverrideMode.Both;
			}
			else if (local != null)
			{
				retVal = ConnectionSettingOverrideMode.Local;
			}
			else if (global != null)
			{
				retVal = ConnectionSettingOverrideMode.Global;
			}
			else
			{
				retVal = ConnectionSettingOverrideMode.None;
			}

			return retVal;
		}

		/// <summary>
		/// The default mode, LocalThenGlobal, makes the data source settings decide which entry
		/// counts.
		/// </summary>
		public static bool ConnectionOverrideHasCredential(Connection connection, OverrideMode overrideMode = OverrideMode.LocalThenGlobal)
		{
			var ov = GetConnectionOverride(connection, overrideMode);
			if (ov == null)
				return false;

			return ov.OverrideCredential;
		}

		public static bool HasConnectionOverride(Connection connection, OverrideMode overrideMode = OverrideMode.LocalThenGlobal)
		{
			return GetConnectionOverride(connection, overrideMode) != null;
		}

		public static void RemoveOverride(Guid connectionId, OverrideMode overrideMode)
		{
			// Only Local and Global remove and save; any other mode does nothing.
			switch (overrideMode)
			{
				case OverrideMode.Local:
					RemoveOverride(connectionId, m_localConnectionOverrides);
					SaveLocalOverride();
					break;
				case OverrideMode.Global:
					RemoveOverride(connectionId, m_globalConnectionOverrides);
					SaveGlobalOverride();
					break;
				default:
					return;
			}
		}

		private static void RemoveOverride(Guid connectionId, List<BaseConnectionOverride> overrides)
		{
			// The loop runs backward so that removing an item does not skip the one after it, and
			// it removes every entry for the ID, not only the first.
			for (int i = overrides.Count - 1; i >= 0; i--)
			{
				var co = overrides[i];
				if (co.ConnectionID == connectionId)
				{
					overrides.Remove(co);
				}
			}
		}

		private static void SaveGlobalOverride()
		{
			// The global string is stored in the option extension's ConnectionLocalOverrides
			// field, and then the option extension is saved.
			OptionManager.OptionExtension.ConnectionLocalOverrides = GlobalOverrideString;
			OptionManager.SaveOptionExtension();
		}

		private static void SaveLocalOverride()
		{
			// Without a data source nothing is written, though the in-memory list has already
			// changed.
			if (ConnectionManager.DataSource == null)
			{
				return;
			}

			string overrideStr = LocalOverrideString;
            // When offline, the data source save is skipped, but the offline copy is still saved.
            if (!OfflineManager.IsOffline)
            {
               ConnectionManager.DataSource.SaveConnectionOverrides(overrideStr);
            }

            OfflineManager.Save(ConnectionManager.DataSource);
        }

	}
}
