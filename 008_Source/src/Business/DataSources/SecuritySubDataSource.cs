using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Users, repositories and the user's private vault of a data source; a file data source has none.
    /// </summary>
    public class SecuritySubDataSource : SubDataSource
    {
        public SecuritySubDataSource(BaseConnectionDataSource parent) : base(parent)
        {
        }

        public virtual bool IsPrivateVaultSupported => false;

        public virtual string CurrentLoggedUserName => System.Environment.UserName;

        public virtual string GetConnectionOverrides()
        {
            return null;
        }

        public virtual RepositoryEntity GetRepository(string repositoryID)
        {
            return null;
        }
    }
}
