using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Finds the type descriptor of an entry.
    /// </summary>
    public static class TypeDescriptorManager
    {
        public static ConnectionTypeDescriptor GetConnectionTypeDescriptorInfo(Connection connection)
        {
            return ConnectionTypeManager.GetConnectionTypeDescriptor(connection.ConnectionType, connection.ConnectionSubType);
        }
    }
}
