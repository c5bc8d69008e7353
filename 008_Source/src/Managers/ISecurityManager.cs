using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The security manager a data source asks which kinds of server users it offers.
    /// </summary>
    public interface ISecurityManager
    {
        ServerUserType[] SupportedServerUserTypes();

        RepositoryEntity[] GetRepositories(bool includeDefault = false);
    }
}
