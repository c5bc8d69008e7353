using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;
using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The session entry types as one object: the catalogue ConnectionTypeManager keeps.
    /// </summary>
    public class ConnectionTypesManager
    {
        public static ConnectionTypesManager Instance { get; } = new ConnectionTypesManager();

        public IEnumerable<ConnectionTypeDescriptor> Values => ConnectionTypeManager.Descriptors;

        public ConnectionTypeDescriptor GetDescriptor(Connection connection)
        {
            return ConnectionTypeManager.Find(connection);
        }

        public void Add(ISessionAddOn sessionAddOn, bool isAddOn)
        {
            ConnectionTypeManager.RegisterConnectionType(sessionAddOn, isAddOn);
        }
    }
}
