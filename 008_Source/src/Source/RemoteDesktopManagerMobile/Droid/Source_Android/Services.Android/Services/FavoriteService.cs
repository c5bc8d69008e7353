/*
 * Gives IFavoriteService callers the static FavoriteManager's operations for adding, removing,
 * listing and testing favorites on a Connection, and forwards every call unchanged. No state is
 * held here, so a favorite added through one instance is visible through any other by way of the
 * shared manager.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class FavoriteService : IFavoriteService
    {
        public FavoriteService()
        {
        }


        public string ServiceName { get { return "FavoriteService"; } }

        /// <summary>
        /// IsCurrent is read from FavoriteManager on each access rather than cached, so it reflects
        /// the manager's value at that moment.
        /// </summary>
        public bool IsCurrent { get { return RemoteDesktopManager.Managers.FavoriteManager.IsCurrent; } }

        public void AddToFavorite(Connection connection, string folderName)
        {
            RemoteDesktopManager.Managers.FavoriteManager.AddToFavorite(connection, folderName);
        }

        /// <summary>
        /// The FavoriteView argument goes to the manager, which chooses the view, and the returned
        /// array is the manager's result.
        /// </summary>
        public Connection[] GetFavorites(FavoriteView favoriteUI)
        {
            return RemoteDesktopManager.Managers.FavoriteManager.GetFavorites(favoriteUI);
        }

        public bool IsFavorite(Connection connection, FavoriteView favoriteUI)
        {
            return RemoteDesktopManager.Managers.FavoriteManager.IsFavorite(connection, favoriteUI);
        }

        public bool IsLocalFavorite(Connection connection)
        {
            return RemoteDesktopManager.Managers.FavoriteManager.IsLocalFavorite(connection);
        }

        public bool IsSharedFavorite(Connection connection)
        {
            return RemoteDesktopManager.Managers.FavoriteManager.IsSharedFavorite(connection);
        }

        public void RemoveFromFavorite(Connection connection)
        {
            RemoteDesktopManager.Managers.FavoriteManager.RemoveFromFavorite(connection);
        }
    }
}
