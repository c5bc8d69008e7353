using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.DataSources;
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

        public static RepositoryEntity[] Repositories => repositories ?? (repositories = (IsSupported ? ConnectionManager.DataSource.Security.GetRepositories(true) : null) ?? new RepositoryEntity[0]);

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
            repositories = (IsSupported ? ConnectionManager.DataSource.Security.GetRepositories(true) : null) ?? new RepositoryEntity[0];
        }

        public static string DefaultRepositoryIDString => ConnectionDefinitionManager.DefaultRepositoryID.ToString();

        public static bool RepositoryExists(string repositoryID, Business.DataSources.SecuritySubDataSource security)
        {
            return (security?.GetRepositories() ?? new RepositoryEntity[0]).Any(r => string.Equals(r.ID.ToString(), repositoryID, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// True when another repository than the one given already has the name.
        /// </summary>
        public static bool RepositoryNameExists(string name, string repositoryID, ISecurityManager security)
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

        /// <summary>
        /// Whether the data source goes offline without asking when it cannot be reached.
        /// </summary>
        public static bool KeepOfflineMode { get; set; }

        /// <summary>
        /// Whether the selected data source keeps entries in repositories.
        /// </summary>
        public static bool IsSupported => ConnectionManager.DataSource?.Security?.IsRepositorySupported ?? false;

        /// <summary>
        /// Stands for "no repository" where one may be chosen; no repository has this ID.
        /// </summary>
        public static Guid NoneRepositoryID { get; } = new Guid("ffffffff-ffff-ffff-ffff-ffffffffffff");

        /// <summary>
        /// All the repositories of the selected data source, the default one included, as the server has them now.
        /// </summary>
        public static RepositoryEntity[] GetAllRepositories()
        {
            return ConnectionManager.DataSource?.Security?.GetRepositories(true) ?? new RepositoryEntity[0];
        }

        public static bool IsRepositoryEmpty(Guid repositoryID)
        {
            return ConnectionManager.DataSource.Security.IsRepositoryEmpty(repositoryID);
        }

        public static SaveDataRowResult SaveRepository(RepositoryEntity repository)
        {
            var result = ConnectionManager.DataSource.Security.SaveRepository(repository);
            ResetCache();
            return result;
        }

        /// <summary>
        /// Deletes a repository; its entries move to <paramref name="newRepositoryID"/>, or go with it when none is given.
        /// </summary>
        public static bool DeleteRepository(Guid repositoryID, Guid? newRepositoryID)
        {
            var deleted = ConnectionManager.DataSource.Security.DeleteRepository(repositoryID, newRepositoryID);
            ResetCache();
            return deleted;
        }

        public static bool IsDefault(string repositoryID)
        {
            return string.IsNullOrEmpty(repositoryID) || string.Equals(repositoryID, DefaultRepositoryIDString, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Whether the selected data source has more than the default repository.
        /// </summary>
        public static bool HasMultipleRepositories => Repositories.Length > 1;

        /// <summary>
        /// Whether the data source and repository named are the ones in use.
        /// </summary>
        public static bool IsCurrentRepository(string dataSourceID, string repositoryID)
        {
            return string.Equals(dataSourceID, DataSourceManager.DataSourceID, StringComparison.OrdinalIgnoreCase)
                && string.Equals(repositoryID ?? string.Empty, RepositoryID ?? string.Empty, StringComparison.OrdinalIgnoreCase);
        }
    }
}
