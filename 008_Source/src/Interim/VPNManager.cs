using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The members of VPNManager (Managers/VPNManager.cs) that the entry manager calls.
    /// </summary>
    public static class VPNManager
    {
        public static IConnectionTypeDescriptor[] Descriptors => new IConnectionTypeDescriptor[0];

        public static bool IsOpened(Connection connection)
        {
            return false;
        }

        public static void ApplyInheritedVPN(Connection connection)
        {
            var group = connection.Parent ?? ConnectionManager.FindConnectionGroup(connection.GroupMain);
            if (group != null)
            {
                connection.VPN = group.VPN;
            }
        }

        public static VPNTypeDescriptor Find(VPNApplication application, string subType)
        {
            return Descriptors.OfType<VPNTypeDescriptor>().FirstOrDefault(d => d.IsOfType(application, subType));
        }

        private static readonly List<global::RemoteDesktopManager.AddOn.IVPNAddOn> vpnAddOns = new List<global::RemoteDesktopManager.AddOn.IVPNAddOn>();

        public static global::RemoteDesktopManager.AddOn.IVPNAddOn[] AddOns => vpnAddOns.ToArray();

        public static void RegisterAddOn(global::RemoteDesktopManager.AddOn.IVPNAddOn vpnAddOn, bool isAddOn)
        {
            if (vpnAddOn == null || vpnAddOn.AddOnID == Guid.Empty)
                return;

            vpnAddOns.Add(vpnAddOn);
        }

        public static void ShowWaitVPN(int waitTime)
        {
            Kernel.UIService.Sleep(waitTime);
        }
    }
}
