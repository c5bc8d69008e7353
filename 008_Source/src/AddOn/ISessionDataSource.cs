using System;

namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// The entries of a data source supplied by an add-on, each kept as its serialized text.
    /// </summary>
    public interface ISessionDataSource
    {
        bool IsReadOnly { get; }

        bool DeleteConnection(Guid connectionID);

        string[] GetConnections();

        bool? SaveConnection(Guid connectionID, string connectionData);
    }
}
