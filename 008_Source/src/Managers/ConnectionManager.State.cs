using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ConnectionManager
    {
        internal partial class ConnectionBag
        {
        }

        internal class ConnectionCache : ConnectionBag
        {
        }

        internal class UIConnectionList : ConnectionCache
        {
        }

        internal class DeserializerConnection : ConnectionCache
        {
        }
    }
}
