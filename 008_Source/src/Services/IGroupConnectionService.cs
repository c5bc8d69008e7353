using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The group entries of a list of entries.
    /// </summary>
    public interface IGroupConnectionService : IService
    {
        List<Business.Connection> GetConnectionGroupList(Business.Connection[] connections, bool showCredentialGroupOnly = false, bool loadCredentialsInSessions = true);

        Business.Connection[] GetAvailableGroups(Business.Connection[] allConnections, Business.Connection includeConnection);
    }
}
