namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IPrivateConnectionService : IService
    {
        Business.Connection[] Connections { get; }
        Business.Connection[] ConnectionsCache { get; }
        Business.Connection[] ConnectionWithSubConnections { get; }
        Business.Connection[] CredentialsAndCredentialDataEntries { get; }
        int EntryCount { get; }
        bool IsCurrent { get; }
        bool IsReadOnly { get; }
        bool IsReady { get; }
        bool IsSupported { get; }
        Business.Connection[] ConnectionsNoMultiGroup();
        Business.Connection FindConnection(string connectionId);
        Business.Connection FindConnectionGroup(string groupName, bool allowNull = true);
        Business.Connection[] FindConnectionGroups(string groupName);
        string FindConnectionIDByName(string name, bool checkGlobalAvailability);
        string GetPrivateConnectionCacheID();
        bool IsPrivateConnection(Business.Connection connection);
        void Refresh();
        void SaveConnectionContent(string content);
    }
}
