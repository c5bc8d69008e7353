using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The outcome of an import: the entries to add and how many were skipped, overwritten or ignored.
    /// </summary>
    public class ImportResult
    {
        private readonly List<Connection> added = new List<Connection>();

        public ImportResult(Connection[] connections)
        {
            Connections = connections;
        }

        public Connection[] Connections { get; private set; }

        public Connection[] Added => added.ToArray();

        public int AddCount => added.Count;

        public int SkipCount { get; private set; }

        public int OverwriteCount { get; private set; }

        public int IgnoreCount { get; private set; }

        public int NotificationCount => AddCount + SkipCount + OverwriteCount + IgnoreCount;

        public void Add(Connection connection)
        {
            added.Add(connection);
        }

        public void Skip()
        {
            SkipCount++;
        }

        public void Overwrite()
        {
            OverwriteCount++;
        }

        public void Ignore()
        {
            IgnoreCount++;
        }
    }
}
