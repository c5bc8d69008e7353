using System.Collections.Generic;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The user's favorite folders, with the ID of their last saved version.
    /// </summary>
    public class FavoriteFolderContainer
    {
        public string CacheID { get; set; }

        public List<FavoriteFolder> Folders { get; set; } = new List<FavoriteFolder>();

        public FavoriteFolder Find(string name)
        {
            return Folders.FirstOrDefault(f => f.Name == name);
        }
    }
}
