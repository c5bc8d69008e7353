using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The user's favorite entries.
    /// </summary>
    public interface IFavoriteService : IService
    {
        bool IsCurrent { get; }

        void AddToFavorite(Connection connection, string folderName);

        Connection[] GetFavorites(FavoriteView favoriteUI);

        bool IsFavorite(Connection connection, FavoriteView favoriteUI);

        bool IsLocalFavorite(Connection connection);

        bool IsSharedFavorite(Connection connection);

        void RemoveFromFavorite(Connection connection);
    }
}
