using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The registry of CredentialResolverConnectionType entry types (the credential catalogue holds the full registry).
    /// </summary>
    public static class CredentialResolverConnectionTypeManager
    {
        public static CredentialResolverConnectionTypeDescriptor[] Descriptors { get; } = Enum.GetValues(typeof(CredentialResolverConnectionType)).Cast<CredentialResolverConnectionType>().Select(t => new CredentialResolverConnectionTypeDescriptor(t, t.ToString())).ToArray();
    }
}
