/*
 * Keeps the user's local favorite connections in named folders inside one static container,
 * s_favorites. The container is saved to a local file and, when the data source supports roaming
 * settings, to the server as well. LoadFolders builds the container in order: from the file, then
 * from the server copy, then by a one-time migration of legacy favorites. LoadFolders or
 * ImportFolderContainer must run before the folder helpers that dereference s_favorites.
 * Membership is tracked as lower-cased connection ID strings in each FavoriteFolder, and an empty
 * folder name denotes the root. IsFavorite combines these folders with shared favorites flagged on
 * the connection and a legacy per-user ID list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class FavoriteManager
    {
        /// <summary>
        /// Null until LoadFolders or ImportFolderContainer runs; Folders and SaveFavoriteFolders
        /// handle null, but GetFolder does not.
        /// </summary>
        private static FavoriteFolderContainer s_favorites;

        public static void MoveFavorite(Connection connection, string newFolderName)
        {
            // Only connections already in a local folder can be moved; anything else is ignored.
            if (connection == null || !IsLocalFavorite(connection))
            {
                return;
            }

            var folder = GetFolder(connection);

            if (folder == null)
            {
                return;
            }

            folder.Remove(connection);
            // The target folder is created if it does not exist, so moving to a new name creates
            // that folder.
            GetFolder(newFolderName).Add(connection);
            SaveFavoriteFolders();
        }

        public static FavoriteFolder GetFolderPublic(Connection connection)
        {
            return GetFolder(connection);
        }

        public static bool AllowLocalFavorites
        {
            get
            {
                return !DataSourceManager.DataSourceSettings.DisableLocalFavorites;
            }
        }

        public static ICustomConnectionFolder[] Folders
        {
            get
            {
                if (s_favorites == null)
                {
                    // Returning an empty array lets IsLocalFavorite answer false before any
                    // folders are loaded.
                    return new ICustomConnectionFolder[] { };
                }

                return s_favorites.Folders.ToArray();
            }
        }

        public static bool IsCurrent
        {
            get
            {
                if (DataSourceManager.DataSourceSettings == null)
                {
                    return false;
                }

                if (UIService.ViewMode != ViewMode.Favorite)
                {
                    return false;
                }

                return true;
            }
        }

        private static bool AreLegacyFavoriteFoldersMigrated
        {
            // The existence of the folder-list file serves as the migration marker, because
            // migration ends by saving that file.
            get { return File.Exists(FileManager.CurrentFavoriteFolderListFileName); }
        }

        public static void AddFolder(string currentGroup, string name)
        {
            // No check is made for an existing name; GetFolder returns the first folder with a
            // matching name. Unlike the connection operations, AddFolder, DeleteFolder and
            // AddInRoot do not save; their changes persist on the next SaveFavoriteFolders call.
            s_favorites.Folders.Add(new FavoriteFolder(currentGroup, name));
        }

        public static void AddInRoot(Connection connection)
        {
            GetFolder(string.Empty, true).Add(connection);
        }

        public static void AddToFavorite(Connection connection, string folderName)
        {
            // Connections already in a local folder are left where they are; MoveFavorite is the
            // path that changes their folder.
            if (connection == null || IsLocalFavorite(connection))
            {
                return;
            }

            connection.ClearFavoriteStatus();

            GetFolder(folderName, true).Add(connection);
            SaveFavoriteFolders();
        }

        public static void DeleteFolder(string name)
        {
            var folder = s_favorites.Find(name);

            if (folder == null)
            {
                return;
            }

            s_favorites.Folders.Remove(folder);
        }

        public static bool FolderExists(string name)
        {
            return GetFolder(name, false) != null;
        }

        public static Connection[] GetFavorites(FavoriteView favoriteUI)
        {
            // Returns an empty list while connections are neither ready nor offline.
            if (!ConnectionManager.IsReadyOrOffline)
            {
                return new Connection[] { };
            }

            var lstFavorites = new List<Connection>();

            foreach (var c in ConnectionManager.Connections)
            {
                // Shortcut entries are skipped except the shortcut root, so only the root
                // represents a shortcut in the list.
                if (c.IsShortcut)
                {
                    if (!c.IsShortcutRoot)
                    {
                        continue;
                    }
                }

                if (IsFavorite(c, favoriteUI))
                {
                    lstFavorites.Add(c);
                }
            }

            return lstFavorites.ToArray();
        }

        public static FavoriteFolderContainer GetFolderContainer()
        {
            return s_favorites;
        }

        public static void ImportFolderContainer(FavoriteFolderContainer container)
        {
            s_favorites = container;
            SaveFavoriteFolders();
        }

        public static bool IsFavorite(Connection connection, FavoriteView favoriteUI)
        {
            if (connection == null)
            {
                return false;
            }

            // Each source counts only when its view is requested and it is not disabled in the
            // data source settings. Both checks shared, then local; Legacy is checked only for
            // FavoriteView.Legacy and is gated by the local-favorites switch. For example, with
            // shared favorites disabled, FavoriteView.Shared always returns false.
            bool filterShared = !ConnectionManager.DataSourceSettings.DisableSharedFavorites && (favoriteUI == FavoriteView.Shared || favoriteUI == FavoriteView.Both);
            bool filterLocal = !ConnectionManager.DataSourceSettings.DisableLocalFavorites && (favoriteUI == FavoriteView.Local || favoriteUI == FavoriteView.Both);
            bool filterLegacy = !ConnectionManager.DataSourceSettings.DisableLocalFavorites && (favoriteUI == FavoriteView.Legacy);

            if (filterShared)
            {
                if (IsSharedFavorite(connection))
                {
                    return true;
                }
            }

            if (filterLocal)
            {
                if (IsLocalFavorite(connection))
                {
                    return true;
                }
            }

            if (filterLegacy)
            {
                if (IsLocalLegacyFavorite(connection))
                {
                    return true;
                }
            }

            return false;
        }

        public static bool IsLocalFavorite(Connection connection)
        {
            if (connection == null)
            {
                return false;
            }

            // Folder IDs are stored as lower-case strings, so the connection ID is normalised the
            // same way before lookup.
            var connectionId = connection.ID.ToString().ToLowerInvariant();

            foreach (FavoriteFolder folder in Folders)
            {
                if (folder != null)
                {
                    if (folder.IDs.Contains(connectionId))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public static bool IsLocalLegacyFavorite(Connection connection)
        {
            if (connection == null)
            {
                return false;
            }

            // Legacy favorites are matched by raw ID in the user's option list, not in the
            // folders.
            return OptionManager.OptionExtension.UserFavorites.Contains(connection.ID);
        }

        public static bool IsSharedFavorite(Connection connection)
        {
            if (connection == null)
            {
                return false;
            }

            return connection.IncludeInFavorite;
        }

        public static void LoadFolders(BaseConnectionDataSource dataSource)
        {
            // The container is reset first, so a null data source or a missing file still leaves
            // an empty container.
            s_favorites = new FavoriteFolderContainer();

            if (dataSource == null)
            {
                return;
            }

            var favoriteFolderFile = FileManager.CurrentFavoriteFolderListFileName;
            var areLegacyFoldersMigrated = false;

            if (File.Exists(favoriteFolderFile))
            {
                // A file that is present means migration already happened, so the legacy list is
                // not migrated again below.
                s_favorites = SerializationManager.LoadObjectFromFile<FavoriteFolderContainer>(FileManager.CurrentFavoriteFolderListFileName, true);

                areLegacyFoldersMigrated = true;
            }

            if (dataSource.SupportRoamingSettings)
            {
                // The server copy replaces the local one only when the server returns data;
                // otherwise the file copy stays.
                if (ConnectionManager.IsReady)
                {
                    FavoriteFolderContainer favorites = null;

                    favorites = LoadFoldersFromServer(dataSource, s_favorites);

                    if (favorites != null)
                    {
                        s_favorites = favorites;
                    }
                }
            }
            if (!areLegacyFoldersMigrated)
            {
                // MigrateFolders also checks the file itself, along with readiness and offline
                // state, before doing anything.
                MigrateFolders();
            }
            // Brings each folder's stored payload in line with current connection data, saving
            // only if something changed.
            RefreshTitle();
        }
    


        private static FavoriteFolderContainer LoadFoldersFromServer(BaseConnectionDataSource dataSource, FavoriteFolderContainer localFavorites)
        {
            // The local CacheID is sent with the request; an empty ID is used when there is no
            // local container.
            var currentID = string.Empty;

            if (localFavorites != null)
            {
                currentID = s_favorites.CacheID;
            }

            try
            {
                var favoriteFolder = dataSource.GetUserRoamingSettings(UserRoamingSettingType.Favorites, currentID);

                if (!string.IsNullOrEmpty(favoriteFolder))
                {
                    return SerializationManager.LoadObjectFromString<FavoriteFolderContainer>(favoriteFolder, false);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including deserialisation, is logged at debug level and treated as
                // having no server copy.
                LogManager.LogDebug(ex);
            }

            return null;
        }
        /// <summary>
        /// Move deprecated local favorites in database to favorites folder
        /// </summary>
        public static void MigrateFolders()
        {
            if (!ConnectionManager.IsReady || OfflineManager.IsOffline || AreLegacyFavoriteFoldersMigrated)
            {
                return;
            }

            var legacyFavorites = GetFavorites(FavoriteView.Legacy);
            // Legacy favorites go into the root folder, which is created if needed.
            var folder = GetFolder(string.Empty, true);

            foreach (var c in legacyFavorites)
            {
                folder.Add(c);
            }

            // The legacy list is cleared, and the save that follows writes the folder file, which
            // marks migration as done for AreLegacyFavoriteFoldersMigrated.
            OptionManager.OptionExtension.UserFavorites.Clear();

            SaveFavoriteFolders();
        }

        public static void RemoveFromFavorite(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            // A connection that is in no folder is ignored, and its favorite status is left
            // unchanged.
            var folder = GetFolder(connection);

            if (folder == null)
            {
                return;
            }

            connection.ClearFavoriteStatus();
            folder.Remove(connection);
            SaveFavoriteFolders();
        }

        public static void SaveFavoriteFolders()
        {
            if (s_favorites == null)
            {
                s_favorites = new FavoriteFolderContainer();
            }

            // Each save gets a fresh CacheID, written into both the file and the roaming copy, so
            // both copies carry the same ID after a save.
            s_favorites.CacheID = Guid.NewGuid().ToString();

            SerializationManager.SaveObjectToFile(FileManager.CurrentFavoriteFolderListFileName, s_favorites);

            // The file is always written; the server copy only when roaming settings are
            // supported.
            if (!DataSourceManager.DataSource.SupportRoamingSettings)
            {
                return;
            }

            var data = SerializationManager.SaveObjectToString(s_favorites);
            DataSourceManager.DataSource.SaveUserRoamingSettings(UserRoamingSettingType.Favorites, s_favorites.CacheID, data);
        }

        public static bool SupportLocalFavorite(Connection connection)
        {
            // Local favorites are unavailable while the private connection manager is current, and
            // for history, session-root and sequential-logon-script entries.
            if (PrivateConnectionManager.IsCurrent)
            {
                return false;
            }

            return AllowLocalFavorites && connection != null && connection.ConnectionType != ConnectionType.FromHistory
                    && connection.ConnectionType != ConnectionType.SessionRoot
                    && connection.ConnectionType != ConnectionType.SequentialLogonScript;
        }

        internal static void RefreshTitle()
        {
            // Skipped while not ready, offline or before folders exist, since it needs live
            // connections to compare against.
            if (!ConnectionManager.IsReady || OfflineManager.IsOffline || s_favorites == null)
            {
                return;
            }

            var modified = false;

            foreach (var folder in s_favorites.Folders)
            {
                foreach (var id in folder.IDs)
                {
                    var connection = ConnectionManager.FindConnection(id);

                    if (connection != null)
                    {
                        // The non-short-circuit | makes UpdatePayload run for every connection,
                        // while modified records whether any of them changed; at most one save
                        // follows.
                        modified = folder.UpdatePayload(connection) | modified;
                    }
                }
            }

            if (modified)
            {
                SaveFavoriteFolders();
            }
        }

        private static FavoriteFolder GetFolder(string path, bool createIfMissing = true)
        {
            if(path == null)
            {
                path = string.Empty;
            }

            // Lookup is by exact, case-sensitive name; the empty string is the root folder, and
            // null is treated as the root.
            var favoriteFolder = s_favorites.Folders.Where(x => { return (x.Name == path); }).FirstOrDefault();

            if (favoriteFolder != null)
            {
                return favoriteFolder;
            }

            // FolderExists uses this path, so checking a name never creates the folder.
            if (!createIfMissing)
            {
                return null;
            }

            var newFolder = new FavoriteFolder(path);
            s_favorites.Folders.Add(newFolder);
            return newFolder;
        }

        private static FavoriteFolder GetFolder(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }

            var connectionId = connection.ID.ToString().ToLowerInvariant();

            // Returns the first folder holding the ID; MoveFavorite and RemoveFromFavorite act
            // only on that folder.
            foreach (var folder in s_favorites.Folders)
            {
                if (folder.IDs.Contains(connectionId))
                {
                    return folder;
                }
            }

            return null;
        }

    }
}
