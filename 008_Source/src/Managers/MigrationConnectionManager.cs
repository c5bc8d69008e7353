/*
 * Runs versioned migration steps over stored connections. The actions list is indexed by data
 * version. MigrateDataSource runs the entries from the root's stored version plus one (or from
 * index 1 when there is no root) to the end, each inside a data-source batch, and records the
 * reached version on the root after each step. MigrateConnection instead applies every action to
 * one connection and its children, clears each child's Group, and saves only when something
 * changed.
 */
namespace Daldevel.RemoteDesktopManager.Managers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Business.DataSources;
    using static Daldevel.RemoteDesktopManager.Kernel;
    using Daldevel.Utils;

    public static class MigrationConnectionManager
    {
        /// <summary>
        /// An action's position in this list is the data version written to the root after it runs.
        /// </summary>
        private static readonly List<MigrateConnectionAction> actions = new List<MigrateConnectionAction>();

        static MigrationConnectionManager()
        {
            actions.Add(new MigrateConnectionAction());
            actions.Add(new MigrateLegacyConnectionAction());
        }

        /// <summary>
        /// Returns a copy, so callers can't change the registered actions.
        /// </summary>
        public static MigrateConnectionAction[] Actions
        {
            get { return actions.ToArray(); }
        }

        /// <summary>
        /// Returns whether any action reported a change. It returns false without running anything
        /// when the user is not an administrator, connections aren't ready, the app is offline or
        /// the data source is read-only.
        /// </summary>
        public static bool MigrateDataSource(BaseConnectionDataSource dataSource, Connection root, Connection[] connections)
        {
            if (!SecurityManager.IsAdministrator
                || !ConnectionManager.IsReady
                || OfflineManager.IsOffline
                || dataSource.IsReadOnly)
            {
                return false;
            }

            // With the two registered actions, a DataVersion of 1 or more gives 2 >= 2 and skips
            // the work, while 0 gives 1 < 2 and continues.
            if ((DataSourceManager.DataVersion + 1) >= actions.Count)
            {
                return false;
            }

            var ret = false;
            var startIndex = 1;

            if (root != null)
            {
                // Resumes after the last version recorded on the root, for example stored version
                // 0 starts at index 1.
                startIndex = root.Root.DataVersion + 1;
            }

            UIService.ShowWaitProgress(string.Empty, () =>
                {
                    for (int i = startIndex; i < actions.Count; i++)
                    {
                        UserNotificationService.ShowStatusToolTip(string.Empty,
                            string.Concat("Performing tasks for version ", i), null);

                        // EndBatch runs in the finally, so a batch is closed even if Migrate or
                        // Save throws.
                        dataSource.BeginBatch();

                        try
                        {
                            // The call comes before || ret, so every action's Migrate runs even
                            // after an earlier one returned true.
                            ret = actions[i].Migrate(connections) || ret;

                            if (root != null)
                            {
                                // Saving the version after each step keeps earlier progress if a
                                // later step throws.
                                root.Root.DataVersion = i;
                                RootConnectionManager.Save(root);
                            }
                        }
                        finally
                        {
                            dataSource.EndBatch();
                        }
                    }
                }, null);

            return ret;
        }

        /// <summary>
        /// Does nothing for a null or non-editable connection. The top-level connection is migrated
        /// but keeps its Group, and only children are moved to the root.
        /// </summary>
        public static void MigrateConnection(BaseConnectionDataSource dataSource, Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            if (!ActionService.CanEdit(connection))
            {
                return;
            }

            var save = DoMigrateConnection(connection);

            connection.Children.ForEach(c =>
            {
                // Each call comes before || save, so neither is skipped once save is already true.
                save = DoMigrateConnection(c) || save;
                save = MigrateToRootConnection(c) || save;
            });

            if (save && dataSource != null)
            {
                ConnectionManager.SaveConnection(dataSource, connection);
            }
        }

        private static bool DoMigrateConnection(Connection connection)
        {
            var ret = false;

            // Every action is applied, not just up to the first one that reports a change.
            foreach (var action in actions)
            {
                if (action.Migrate(connection))
                {
                    ret = true;
                }
            }

            return ret;
        }

        private static bool MigrateToRootConnection(Connection connection)
        {
            if (connection != null)
            {
                // A null Group is also not equal to string.Empty, so it is set to empty and
                // reported as a change.
                if (connection.Group != string.Empty)
                {
                    connection.Group = string.Empty;

                    return true;
                }
            }

            return false;
        }
    }
}
