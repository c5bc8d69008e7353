/*
 * Keeps a most-recently-used list of connection IDs for each data source inside the option
 * extension, and turns it into connection details for display. Every public member goes through
 * GetMRUItem, which finds or creates the MRUItem whose SourceID matches the current data source in
 * the shared OptionExtension.MRU list. AddMRU records a use, trims the stored list and saves the
 * options. MRU resolves the stored IDs to connections and drops those it can't find, and Clear
 * empties the entry and saves.
 */
namespace Daldevel.RemoteDesktopManager.Managers
{
    using System;
    using System.Collections.Generic;
    using Daldevel.RemoteDesktopManager.Business;

    public static class MRUConnectionManager
    {
        /// <summary>
        /// Returns at most MRUMaxItem details, in stored order. IDs whose connection can't be found
        /// are removed from the stored item, but options are not saved here, so that pruning
        /// persists only on a later save.
        /// </summary>
        public static MRUConnectionDetail[] MRU
        {
            get
            {
                // A maximum of zero or less turns the feature off, and no lookup is done.
                if (OptionManager.Options.MRUMaxItem < 1)
                {
                    return new MRUConnectionDetail[0];
                }

                var tmpMru = new List<MRUConnectionDetail>();
                var mru = GetMRUItem(ConnectionManager.DataSource.ID, OptionManager.OptionExtension.MRU);
                // Removal is deferred until after the loop so the list being enumerated is not
                // changed inside the foreach.
                var idsToRemove = new List<Guid>();

                foreach (var mruConnection in mru.MRUConnections)
                {
                    var connection = ConnectionManager.FindConnection(mruConnection.ID);

                    if (connection == null)
                    {
                        idsToRemove.Add(mruConnection.ID);
                        continue;
                    }

                    var mruConnectionDetail = new MRUConnectionDetail()
                                                  {
                                                      Connection = connection,
                                                      Date = mruConnection.Date
                                                  };

                    tmpMru.Add(mruConnectionDetail);

                    // Stops once enough connections are resolved, so stale IDs after that point
                    // are neither checked nor pruned.
                    if (tmpMru.Count >= OptionManager.Options.MRUMaxItem)
                    {
                        break;
                    }
                }

                foreach (var id in idsToRemove)
                {
                    mru.Remove(id);
                }
                
                return tmpMru.ToArray();
            }
        }

        /// <summary>
        /// The stored list keeps twice the displayed count, for example 10 IDs when MRUMaxItem is
        /// 5, so missing connections can be skipped while the display still fills.
        /// </summary>
        private static int MaxItem
        {
            get { return OptionManager.Options.MRUMaxItem*2; }
        }

        public static void AddMRU(Guid connectionID)
        {
            if (ConnectionManager.DataSource == null)
            {
                return;
            }

            if (OptionManager.Options.MRUMaxItem < 1)
            {
                return;
            }

            var mru = GetMRUItem(ConnectionManager.DataSource.ID, OptionManager.OptionExtension.MRU);
            // Removing before adding keeps each ID in the list only once.
            mru.Remove(connectionID);
            mru.Add(connectionID);

            // Drops entries from the end until the count fits, for example 11 IDs with MaxItem 10
            // loses the last one.
            while (mru.MRUConnections.Count > MaxItem)
            {
                mru.MRUConnections.RemoveAt(mru.MRUConnections.Count - 1);
            }

            OptionManager.SaveOptionExtension();
        }

        /// <summary>
        /// Needs ConnectionManager.DataSource to be set, since its ID is read directly.
        /// </summary>
        public static void Clear()
        {
            GetMRUItem(ConnectionManager.DataSource.ID, OptionManager.OptionExtension.MRU).Clear();
            OptionManager.SaveOptionExtension();
        }

        /// <summary>
        /// Does a linear search by SourceID. When nothing matches, it appends a new item to the
        /// passed list, so even the MRU getter can add an entry.
        /// </summary>
        private static MRUItem GetMRUItem(Guid sourceID, List<MRUItem> mruItemList)
        {
            foreach (var mru in mruItemList)
            {
                if (mru.SourceID == sourceID)
                {
                    return mru;
                }
            }

            var newMruItem = new MRUItem()
                                 {
                                     SourceID = sourceID
                                 };

            mruItemList.Add(newMruItem);

            return newMruItem;
        }
    }
}
