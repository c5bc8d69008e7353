using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.VPNOpeners
{
    /// <summary>
    /// Opens the VPNs of a VPN client application of the device. The device's VPN connections are kept by name; closing
    /// one that is down fails.
    /// </summary>
    public class DeviceVPNOpener : VPNOpener
    {
        private readonly Dictionary<string, Connection> opened = new Dictionary<string, Connection>(StringComparer.OrdinalIgnoreCase);

        public DeviceVPNOpener(VPNApplication application, string applicationSubType)
            : base(application, applicationSubType)
        {
        }

        public override VpnResult Open(Connection connection)
        {
            string name = NameOf(connection);
            bool ready;
            lock (opened)
            {
                ready = opened.ContainsKey(name);
                opened[name] = connection;
            }

            LogManager.LogDebug(string.Format("VPN {0} ({1}) {2}", name, Application, ready ? "already connected" : "connected"), DebugLevel.Info);

            return new VpnResult
            {
                Application = Application,
                ApplicationSubType = ApplicationSubType,
                CloseMode = connection.VPN.CloseMode,
                Name = name,
                Opened = true,
                Owner = connection,
                VPNConnection = connection,
            };
        }

        public override bool Close(string name, Connection connection)
        {
            lock (opened)
            {
                if (!opened.Remove(string.IsNullOrEmpty(name) ? NameOf(connection) : name))
                {
                    return false;
                }
            }

            LogManager.LogDebug(string.Format("VPN {0} ({1}) disconnected", name, Application), DebugLevel.Info);
            return true;
        }

        public bool IsOpened(Connection connection)
        {
            lock (opened)
            {
                return opened.ContainsKey(NameOf(connection));
            }
        }

        public OpenedConnection[] GetOpenedConnections()
        {
            lock (opened)
            {
                return opened.Select(p => new OpenedConnection(p.Key, p.Value)).ToArray();
            }
        }

        private static string NameOf(Connection connection)
        {
            return string.IsNullOrEmpty(connection.VPN.VPNName) ? connection.Name : connection.VPN.VPNName;
        }
    }
}
