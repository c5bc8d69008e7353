using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A folder of favorite entries: their IDs (lower case) and, beside each, the entry's name when it was last seen.
    /// </summary>
    public class FavoriteFolder : ICustomConnectionFolder
    {
        public FavoriteFolder()
        {
        }

        public FavoriteFolder(string path)
        {
            Name = path;
        }

        public FavoriteFolder(string group, string name)
            : this(string.IsNullOrEmpty(group) ? name : group + "\\" + name)
        {
        }

        public string Name { get; set; }

        public List<string> IDs { get; set; } = new List<string>();

        public List<string> Titles { get; set; } = new List<string>();

        public void Add(Connection connection)
        {
            var id = connection.ID.ToString().ToLowerInvariant();
            if (!IDs.Contains(id))
            {
                IDs.Add(id);
                Titles.Add(connection.Name);
            }
        }

        public void Remove(Connection connection)
        {
            var index = IDs.IndexOf(connection.ID.ToString().ToLowerInvariant());
            if (index >= 0)
            {
                IDs.RemoveAt(index);
                if (index < Titles.Count)
                {
                    Titles.RemoveAt(index);
                }
            }
        }

        public bool UpdatePayload(Connection connection)
        {
            var index = IDs.IndexOf(connection.ID.ToString().ToLowerInvariant());
            if (index < 0)
            {
                return false;
            }

            while (Titles.Count <= index)
            {
                Titles.Add(null);
            }

            if (Titles[index] == connection.Name)
            {
                return false;
            }

            Titles[index] = connection.Name;
            return true;
        }
    }
}
