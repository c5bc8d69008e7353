using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The registry of ConnectionType entry types.
    /// </summary>
    public static class TemplateConnectionTypeManager
    {
        public static IConnectionTypeDescriptor[] Descriptors => new IConnectionTypeDescriptor[0];
    }
}
