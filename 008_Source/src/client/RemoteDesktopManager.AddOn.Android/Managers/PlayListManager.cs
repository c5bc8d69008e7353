/*
 * Keeps named connection playlists as serialized files in the current playlist directory, one per
 * playlist name, with every path built by GetPlayListFileName so that loading, saving, deleting
 * and renaming agree on where a playlist lives. A reserved MRU session playlist records the
 * connections open in the embedded view, and GetPlayListNames hides it from the user's list. At
 * startup, OpenPlayListOnStartup loads the default playlist named in the options, falling back to
 * the MRU session. It keeps entries that belong to the current data source and still resolve to a
 * connection, then opens them directly or after the user confirms.
 * OptionManager.Options.DefaultPlayList is state shared between startup loading and
 * SetPlayListToDefault.
 */
using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class PlayListManager
    {
        public const string LastOpenedTabPlayListName = "LastOpened";

        /// <summary>
        /// The new playlist gets the source's name, list, description, wait time, image and MD5.
        /// When resetDataSourceID is true, each item is set to the current ConnectionManager data
        /// source, so the items pass the data-source filter in OpenPlayListOnStartup and
        /// SelectPlayList.
        /// </summary>
        public static Business.ConnectionPlayList ClonePlayList(Business.ConnectionPlayList connectionPlayList, bool resetDataSourceID)
        {
            Business.ConnectionPlayList playlist = new Business.ConnectionPlayList(connectionPlayList.Name, connectionPlayList.List);
            playlist.Description = connectionPlayList.Description;
            playlist.WaitTime = connectionPlayList.WaitTime;
            playlist.Image = connectionPlayList.Image;
            playlist.ImageMD5 = connectionPlayList.ImageMD5;

            if (resetDataSourceID)
            {
                foreach (var item in playlist.List)
                {
                    item.DataSourceID = Managers.ConnectionManager.DataSource.ID;
                }
            }

            return playlist;
        }

        /// <summary>
        /// A missing file returns quietly, so deleting a playlist that was never saved, or was
        /// already removed, raises nothing.
        /// </summary>
        public static void DeletePlayList(string name)
        {
            string filename = GetPlayListFileName(name);

            if (System.IO.File.Exists(filename) == false)
                return;

            System.IO.File.Delete(filename);
        }

        public static Business.ConnectionPlayList EditPlayList(Daldevel.RemoteDesktopManager.Business.ConnectionPlayList playList)
        {
            return null;
        }

        public static void ExecutePlayList(Daldevel.RemoteDesktopManager.Business.ConnectionPlayList playList, bool embedded)
        {
        }

        public static void ExecutePlayList(string name, bool embedded)
        {
            ExecutePlayList(GetPlayList(name), embedded);
        }

        /// <summary>
        /// Any exception while loading is logged at debug level and turned into null.
        /// RenamePlayList and OpenPlayListOnStartup read null as "no such playlist".
        /// </summary>
        public static Business.ConnectionPlayList GetPlayList(string name)
        {
            try
            {
                return Managers.SerializationManager.LoadObjectFromFile<Business.ConnectionPlayList>(GetPlayListFileName(name));
            }
            catch (Exception ex)
            {
                Managers.LogManager.LogDebug(ex);
                return null;
            }
        }

        /// <summary>
        /// Each file in the directory is listed whatever its extension, with the extension stripped
        /// to give the name. The MRU session file is skipped so it never appears among user
        /// playlists.
        /// </summary>
        public static string[] GetPlayListNames()
        {
            string[] files = System.IO.Directory.GetFiles(Managers.FileManager.CurrentPlayListDirectory);
            List<string> list = new List<string>();

            foreach (string file in files)
            {
                string name = System.IO.Path.GetFileNameWithoutExtension(file);

                if (IsDefaultPlaylist(name))
                    continue;

                list.Add(name);
            }

            return list.ToArray();
        }

        /// <summary>
        /// Unlike GetPlayListNames, this does not skip the MRU session. A file that fails to load
        /// is logged and left out, so one unreadable file does not abort the whole listing.
        /// </summary>
        public static Business.ConnectionPlayList[] GetPlayLists()
        {
            string[] files = System.IO.Directory.GetFiles(Managers.FileManager.CurrentPlayListDirectory);
            List<Business.ConnectionPlayList> list = new List<Business.ConnectionPlayList>();
            foreach (string file in files)
            {
                Business.ConnectionPlayList play = null;

                try
                {
                    play = Managers.SerializationManager.LoadObjectFromFile<Business.ConnectionPlayList>(file);
                }
                catch (Exception ex)
                {
                    Managers.LogManager.LogDebug(ex);
                }

                if (play != null)
                    list.Add(play);
            }

            return list.ToArray();
        }

        public static void OpenPlayListOnStartup()
        {
            if (!Daldevel.RemoteDesktopManager.Properties.Settings.Default.ReloadSessionAtStartup || OptionManager.Options.DefaultPlayList == Daldevel.RemoteDesktopManager.Properties.Resources.MruSessionName)
                return;

            Daldevel.RemoteDesktopManager.Business.ConnectionPlayList playList = null;

            // An empty default name skips the lookup and goes straight to the MRU fallback.
            if (!string.IsNullOrEmpty(OptionManager.Options.DefaultPlayList))
                playList = GetPlayList(OptionManager.Options.DefaultPlayList);

            // A default that is unset or fails to load is cleared by saving an empty name, so
            // later starts do not try it again. The MRU session is then tried in its place.
            if (playList == null)
            {
                SetPlayListToDefault(string.Empty);
                playList = GetPlayList(Daldevel.RemoteDesktopManager.Properties.Resources.MruSessionName);
            }

            if (playList == null)
                return;

            List<Business.Connection> list = new List<Daldevel.RemoteDesktopManager.Business.Connection>();

            // Only items from the current data source whose connection still resolves are kept.
            // For example, three items, where one comes from another data source and one points to
            // a connection that is gone, yield a single connection.
            foreach (Business.ConnectionPlayListItem pitem in playList.List)
            {
                if (pitem.DataSourceID != Daldevel.RemoteDesktopManager.Managers.ConnectionManager.DataSource.ID)
                    continue;

                var conn = ConnectionManager.FindConnection(pitem.ConnectionID, null);
                if (conn != null)
                    list.Add(conn);
            }

            if (list.Count == 0)
                return;

            // Without confirmation, an unnamed playlist is built on the fly from the resolved
            // connections. Otherwise the user picks from ShowLastOpenPlayList, and a null result
            // means nothing is opened.
            if (OptionManager.Options.PlayListConfirmationAtStartup == false)
            {
                ExecutePlayList(new Daldevel.RemoteDesktopManager.Business.ConnectionPlayList(string.Empty, list.ToArray()), false);
                return;
            }

            var result = Daldevel.RemoteDesktopManager.Kernel.UIService.ShowLastOpenPlayList(list.ToArray());
            if (result != null)
                ExecutePlayList(result, false);
        }

        /// <summary>
        /// Empty names return false, and identical names return true without touching any file. The
        /// rename saves under the new name first and deletes the old file only after that save
        /// succeeds, so a declined or failed save leaves the old playlist in place.
        /// </summary>
        public static bool RenamePlayList(string oldName, string newName)
        {
            if (string.IsNullOrEmpty(oldName) || string.IsNullOrEmpty(newName))
            {
                return false;
            }

            if (oldName == newName)
            {
                return true;
            }

            try
            {
                var play = PlayListManager.GetPlayList(oldName);
                if (play == null)
                {
                    return false;
                }

                play.Name = newName;

                // Passing overwrite as false makes SavePlayList ask before replacing an existing
                // playlist that already has the new name.
                if (PlayListManager.SavePlayList(play, false))
                {
                    PlayListManager.DeletePlayList(oldName);
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                // Exceptions are shown to the user and logged, then the method falls through to
                // return false.
                Daldevel.RemoteDesktopManager.Kernel.UIService.ShowErrorMessage(string.Format(Daldevel.RemoteDesktopManager.Properties.MsgResources.UnableToRenameXList, oldName), false);
                Managers.LogManager.LogSilentError(ex);
            }

            return false;
        }

        public static void SaveOpenedConnections()
        {
            Services.IEmbeddedConnectionConnected[] cons = Daldevel.RemoteDesktopManager.Kernel.EmbeddedViewService.EmbeddedConnectionsConnected;

            // With no embedded connections open, the MRU file is deleted instead of being saved
            // empty, so the next start has nothing to reload.
            if (cons.Length == 0)
            {
                DeletePlayList(Daldevel.RemoteDesktopManager.Properties.Resources.MruSessionName);
                return;
            }

            List<Business.ConnectionPlayListItem> list = new List<Business.ConnectionPlayListItem>();

            foreach (var c in cons)
            {
                // Entries without a Connection are skipped. Each saved item keeps the connection's
                // data source ID, ID and GroupMain.
                if (c.Connection != null)
                    list.Add(new Business.ConnectionPlayListItem(c.Connection.DataSourceID, c.Connection.ID, c.Connection.GroupMain));
            }

            bool result = SavePlayList(new Business.ConnectionPlayList(Daldevel.RemoteDesktopManager.Properties.Resources.MruSessionName, list.ToArray()), true);
        }

        /// <summary>
        /// A null playlist or an empty name returns false before any file access.
        /// </summary>
        public static bool SavePlayList(Daldevel.RemoteDesktopManager.Business.ConnectionPlayList playList, bool overwrite = true)
        {
            if (playList == null || string.IsNullOrEmpty(playList.Name))
                return false;

            string filename = GetPlayListFileName(playList.Name);

            try
            {
                // Only when overwrite is false and the file already exists is the user asked.
                // Declining returns false without writing anything.
                if (!overwrite)
                {
                    if (System.IO.File.Exists(filename))
                    {
                        if (Daldevel.RemoteDesktopManager.Kernel.UIService.ShowConfirmationMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.ThisPlayListNameAlreadyExistsOverwriteIt) == false)
                        {
                            return false;
                        }
                    }
                }

                Managers.SerializationManager.SaveObjectToFile(filename, playList);
                return true;
            }
            catch (Exception ex)
            {
                // Serialization failures are reported to the user and logged, and the method
                // returns false.
                Daldevel.RemoteDesktopManager.Kernel.UIService.ShowErrorMessage(string.Format(Daldevel.RemoteDesktopManager.Properties.MsgResources.UnableToSaveXList, playList.Name), false);
                Managers.LogManager.LogSilentError(ex);
            }

            return false;
        }

        /// <summary>
        /// Uses the same data-source and lookup filter as OpenPlayListOnStartup, but only selects
        /// the matching connections in the main form, when one exists, rather than opening them.
        /// </summary>
        public static void SelectPlayList(Daldevel.RemoteDesktopManager.Business.ConnectionPlayList playList)
        {
            if (playList == null)
                return;

            List<Business.Connection> list = new List<Daldevel.RemoteDesktopManager.Business.Connection>();

            foreach (Business.ConnectionPlayListItem pitem in playList.List)
            {
                if (pitem.DataSourceID != Daldevel.RemoteDesktopManager.Managers.ConnectionManager.DataSource.ID)
                    continue;

                var conn = ConnectionManager.FindConnection(pitem.ConnectionID, null);
                if (conn != null)
                    list.Add(conn);
            }

            if (Kernel.UIService.FrmMain != null)
            {
                Kernel.UIService.FrmMain.SelectConnections(list.ToArray());
            }
        }

        public static void SetPlayListToDefault(string playListName)
        {
            // Options are saved only when the name actually changes, so repeated calls with the
            // same value cause no write.
            if (OptionManager.Options.DefaultPlayList != playListName)
            {
                OptionManager.Options.DefaultPlayList = playListName;
                Managers.OptionManager.SaveOptions(false);
            }
        }

        private static string GetPlayListFileName(string name)
        {
            // The name goes into the path unchanged. For example, "Work" becomes Work plus the
            // playlist extension inside the current playlist directory.
            return Utils.FileUtils.Combine(Managers.FileManager.CurrentPlayListDirectory, name + Business.FileExtension.Playlist);
        }

        private static bool IsDefaultPlaylist(string name)
        {
            return name == Properties.Resources.MruSessionName;
        }
    }
}
