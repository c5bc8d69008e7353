using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The repositories (vaults) of the selected data source. A data source without repositories has the default one only.
    /// </summary>
    public static class RepositoryManager
    {
        private static RepositoryEntity[] repositories;

        public static event EventHandler RepositoryChanged;

        public static RepositoryEntity[] Repositories => repositories ?? (repositories = ConnectionManager.DataSource?.Security?.GetRepositories(true) ?? new RepositoryEntity[0]);

        public static bool HasAccessToRepository(string repositoryID)
        {
            Guid id;
            return string.IsNullOrEmpty(repositoryID) || !Guid.TryParse(repositoryID, out id) || id == Guid.Empty || Repositories.Any(r => r.ID == id);
        }

        public static void InvokeRepositoryChanged(EventArgs e)
        {
            RepositoryChanged?.Invoke(null, e ?? EventArgs.Empty);
        }

        public static void ResetCache()
        {
            repositories = null;
        }

        public static string RepositoryID { get; set; }

        public static Guid GlobalRepositoryID { get; } = Guid.Empty;

        public static void Refresh(bool force)
        {
            repositories = ConnectionManager.DataSource?.Security.GetRepositories() ?? new RepositoryEntity[0];
        }

        public static string DefaultRepositoryIDString => ConnectionDefinitionManager.DefaultRepositoryID.ToString();

        public static bool RepositoryExists(string repositoryID, Business.DataSources.SecuritySubDataSource security)
        {
            return (security?.GetRepositories() ?? new RepositoryEntity[0]).Any(r => string.Equals(r.ID.ToString(), repositoryID, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// True when another repository than the one given already has the name.
        /// </summary>
        public static bool RepositoryNameExists(string name, string repositoryID, Business.DataSources.SecuritySubDataSource security)
        {
            return (security?.GetRepositories() ?? new RepositoryEntity[0]).Any(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase) && !string.Equals(r.ID.ToString(), repositoryID, StringComparison.OrdinalIgnoreCase));
        }

        public static string GetRepositoryName(Guid repositoryID)
        {
            foreach (var repository in Repositories)
            {
                if (repository.ID == repositoryID)
                {
                    return repository.Name;
                }
            }

            return string.Empty;
        }
    }
}
