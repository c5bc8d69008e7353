/*
 * Keeps a static registry of VPN type descriptors and the openers they create, and uses them to
 * open, close and query VPNs for connections. A descriptor and its opener are matched by
 * application and sub-type. The built-in types are registered in the static constructor and
 * add-ons are appended later. OpenVPN and AddVPNGroupInfoAfterPing add to a per-group reference
 * count that the CloseVPN overloads lower, so a shared group VPN is only closed when its last user
 * closes it. OpenVPN can also start a per-connection auto-close timer, which is removed when the
 * VPN closes. BeginUpdate and EndUpdate nest, and the network interface cache is cleared when the
 * nesting returns to zero.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNOpeners;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Timers;
using Timer = System.Timers.Timer;



namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class VPNManager
    {
        /// <summary>
        /// Lower bound of the range given to PortManager.RandomPort when a dynamic VPN port is
        /// generated.
        /// </summary>
        private const int RANDOM_PORT_MIN = 10000;
        private const int RANDOM_PORT_MAX = 65535;

        /// <summary>
        /// Kept in registration order, so the first-match lookups return the built-in descriptor
        /// before any add-on registered later for the same type.
        /// </summary>
        private static readonly List<VPNTypeDescriptor> _descriptors = new List<VPNTypeDescriptor>();
        /// <summary>
        /// Holds only the non-null openers returned by descriptor CreateOpener, so it can have
        /// fewer entries than _descriptors.
        /// </summary>
        private static readonly List<VPNOpener> _openers = new List<VPNOpener>();
        /// <summary>
        /// Pending auto-close watchers. An entry leaves the list when its VPN closes successfully
        /// or when the user cancels the prompt.
        /// </summary>
        private static readonly List<ToDisconnectVPN> _autocloses = new List<ToDisconnectVPN>();
        /// <summary>
        /// One entry per open group name, with a count of the connections sharing that VPN.
        /// </summary>
        private static readonly List<VPNGroupOpened> _groupOpenedVPN = new List<VPNGroupOpened>();

        /// <summary>
        /// Nesting depth of BeginUpdate calls.
        /// </summary>
        private static int _beginUpdateCounter;
        private static NetworkInterface[] _networkInterfaceCache;


        /// <summary>
        /// Registration order here fixes the lookup order used by Find, FindDescriptor and
        /// findOpener.
        /// </summary>
        static VPNManager()
        {
            RegisterDescriptor(new ExistingSessionVPNTypeDescriptor());
            RegisterDescriptor(new ExistingGatewayVPNTypeDescriptor());
            RegisterDescriptor(new JumpHostVPNTypeDescriptor());
            RegisterDescriptor(new ExistingSSHVPNTypeDescriptor());
            RegisterDescriptor(new MicrosoftVPNTypeDescriptor());
            RegisterDescriptor(new CustomVPNTypeDescriptor());
            RegisterDescriptor(new CiscoVPNTypeDescriptor());
            RegisterDescriptor(new SonicWallVPNTypeDescriptor());
            RegisterDescriptor(new AppleVPNTypeDescriptor());
            RegisterDescriptor(new SSHNativeVPNTypeDescriptor());
        }

        /// <summary>
        /// Returns a copy, so callers cannot change the registry through the array.
        /// </summary>
        public static VPNTypeDescriptor[] Descriptors => _descriptors.ToArray();

        /// <summary>
        /// Joins a connection to a group VPN that is already open by raising the group count, and
        /// returns that group's result. Returns null when the connection has no group name or the
        /// group is not open, and then the caller has to open the VPN itself.
        /// </summary>
        public static VpnResult AddVPNGroupInfoAfterPing(Connection connection)
        {
            if (connection == null || string.IsNullOrEmpty(connection.VPN.VPNGroupName))
                return null;

            VPNGroupOpened groupOpen = GetVPNGroupOpened(connection.VPN.VPNGroupName);
            if (groupOpen == null)
                return null;

            groupOpen.Count++;
            return groupOpen.VpnResult;
        }

        /// <summary>
        /// Each inherited group whose mode is neither Inherited nor None overwrites the VPN
        /// settings, so the last such group in the enumeration wins. A clone is stored so later
        /// edits do not change the group.
        /// </summary>
        public static void ApplyInheritedVPN(Connection connection)
        {
            foreach (Connection group in GroupConnectionTypeManager.GetInheritedGroups(connection, true, false))
            {
                if (group.VPN.Mode != VPNMode.Inherited && group.VPN.Mode != VPNMode.None)
                {
                    connection.VPN = group.VPN.Clone();
                }
            }
        }

        public static void BeginUpdate()
        {
            // Each call must be matched by EndUpdate.
            _beginUpdateCounter++;
        }

        /// <summary>
        /// Closes the VPN for a connection. For a grouped VPN that is not forced, an untracked
        /// group returns true without closing, and a count above one is lowered and returns true.
        /// For example, a count of 3 becomes 2 and the VPN stays open. Otherwise the group entry is
        /// dropped and the opener closes the VPN.
        /// </summary>
        public static bool CloseVPN(Connection connection, bool forceClose = false)
        {
            if (connection == null)
                return false;

            VPNConnection vpn = connection.VPN;

            if (!string.IsNullOrEmpty(vpn.VPNGroupName))
            {
                var vpnInfo = GetVPNGroupOpened(vpn.VPNGroupName);

                if (vpnInfo == null && !forceClose)
                    return true;

                if (vpnInfo != null && vpnInfo.Count > 1 && !forceClose)
                {
                    vpnInfo.Count--;
                    return true;
                }

                _groupOpenedVPN.Remove(vpnInfo);
            }


            // Returns false without closing when no opener matches the application and sub-type.
            var opener = findOpener(vpn.Application, vpn.ApplicationSubType);
            if (opener == null)
                return false;

            OnVPNClosing(connection);
            var result = opener.Close(vpn.VPNName, connection);

            if (result)
            {
                LogManager.LogVPNClosed(connection, connection);

                //remove autoclose timers
                for (int i = _autocloses.Count - 1; i >= 0; i--)
                {
                    var auto = _autocloses[i];

                    // Only the timers registered for this connection's ID are disposed.
                    if (auto.VPNConnection.ID != connection.ID)
                        continue;

                    bool removed = _autocloses.Remove(auto);
                    auto.Dispose();
                }

                OnVPNClosed(connection);
            }

            return result;
        }

        /// <summary>
        /// Same group counting as the overload above, without a force option, keyed on a VpnResult.
        /// The VPN is closed by the result's Name, and its connection may be null, in which case
        /// the group check is skipped.
        /// </summary>
        public static bool CloseVPN(VpnResult vpnResult)
        {
            var opener = findOpener(vpnResult.Application, vpnResult.ApplicationSubType);
            if (opener == null)
                return false;

            var connection = vpnResult.VPNConnection;

            if (connection != null)
            {
                if (!string.IsNullOrEmpty(connection.VPN.VPNGroupName))
                {
                    var vpnInfo = GetVPNGroupOpened(connection.VPN.VPNGroupName);

                    if (vpnInfo == null)
                        return true;

                    if (vpnInfo.Count > 1)
                    {
                        vpnInfo.Count--;
                        return true;
                    }

                    _groupOpenedVPN.Remove(vpnInfo);
                }
            }

            OnVPNClosing(connection);
            var result = opener.Close(vpnResult.Name, connection);

            if (result)
            {
                LogManager.LogVPNClosed(vpnResult.Owner, connection);
                for (int i = _autocloses.Count - 1; i >= 0; i--)
                {
                    ToDisconnectVPN auto = _autocloses[i];
                    // With a null connection the ID filter is skipped, so every pending auto-close
                    // entry is removed and disposed.
                    if (connection != null)
                        if (auto.VPNConnection.ID != vpnResult.Owner.ID)
                            continue;

                    bool removed = _autocloses.Remove(auto);
                    auto.Dispose();
                }

                // Goes back online after a successful close only when the application is offline
                // and this VPN asks for it.
                if (OfflineManager.IsOffline && connection != null)
                {
                    if (connection.VPN.GoOnlineOnDisconnect)
                        OfflineManager.GoOnline();
                }
            }

            OnVPNClosed(connection);

            return result;
        }

        public static void EndUpdate()
        {
            // The counter is clamped at zero, so an extra EndUpdate cannot push it negative.
            // Begin, Begin, End leaves 1 and keeps the cache; a second End clears it.
            _beginUpdateCounter--;
            if (_beginUpdateCounter < 1)
            {
                _networkInterfaceCache = null;
                _beginUpdateCounter = 0;
            }
        }
        /// <summary>
        /// Matches Application, and ApplicationSubType with exact case, where null and empty count
        /// as equal.
        /// </summary>
        public static VPNTypeDescriptor Find(VPNApplication vpnApplication, string applicationSubType)
        {
            foreach (var item in _descriptors)
            {
                if (item.Application != vpnApplication)
                    continue;

                if (StringUtils.NullToEmpty(item.ApplicationSubType) != StringUtils.NullToEmpty(applicationSubType))
                    continue;
                return item;
            }

            return null;
        }
        /// <summary>
        /// Unlike Find, this matches on TypeValue cast to VPNApplication and compares SubType
        /// without regard to case through ToUpper.
        /// </summary>
        public static VPNTypeDescriptor FindDescriptor(VPNApplication connectionType, string connectionSubType)
        {
            foreach (var item in _descriptors)
            {
                if ((VPNApplication)item.TypeValue != connectionType)
                    continue;

                if (StringUtils.NullToEmpty(item.SubType).ToUpper() != StringUtils.NullToEmpty(connectionSubType).ToUpper())
                    continue;
                return item;
            }

            return null;
        }

        /// <summary>
        /// Returns the distinct non-empty group names in first-seen order. A null or empty input
        /// gives an empty array.
        /// </summary>
        public static string[] GetAllVPNGroupName(Connection[] connections)
        {
            if (ArrayUtils.IsNullOrEmpty(connections))
                return new string[] { };

            List<string> retVal = new List<string>();

            foreach (var item in connections)
            {
                if (string.IsNullOrEmpty(item.VPN.VPNGroupName))
                    continue;

                // Linear duplicate check, so the cost grows with the number of distinct names.
                if (retVal.Exists(c => c == item.VPN.VPNGroupName))
                    continue;

                retVal.Add(item.VPN.VPNGroupName);
            }
            return retVal.ToArray();
        }

        /// <summary>
        /// Concatenates the opened connections reported by every descriptor and skips null or empty
        /// results.
        /// </summary>
        public static OpenedConnection[] GetOpenedConnections()
        {
            List<OpenedConnection> connections = new List<OpenedConnection>();
            foreach (var item in _descriptors)
            {
                var retVal = item.GetOpenedConnections();
                if (ArrayUtils.IsNullOrEmpty(retVal))
                    continue;

                connections.AddRange(retVal);
            }

            return connections.ToArray();

        }

        /// <summary>
        /// A type is excluded when either the options or the data source settings exclude its
        /// TypeID. The data source check is skipped while its settings are null.
        /// </summary>
        public static bool IsExcludedType(VPNTypeDescriptor descriptor)
        {
            if (OptionManager.Options.IsExludedType(descriptor.TypeID))
                return true;

            if (DataSourceManager.DataSourceSettings != null)
            {
                if (DataSourceManager.DataSourceSettings.IsExludedType(descriptor.TypeID))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// A VPN is linkable when a custom ping host is set, or when a dynamic port is used while
        /// the VPN is in use.
        /// </summary>
        public static bool IsLinkableVPN(Connection connection)
        {
            if (connection == null)
                return false;

            return !string.IsNullOrEmpty(connection.VPN.PingCustomHost) || (connection.VPN.UseDynamicPort && connection.VPN.UseVPN());
        }

        /// <summary>
        /// Reports false when no descriptor matches, and otherwise defers to the descriptor.
        /// </summary>
        public static bool IsOpened(Connection connection)
        {
            VPNTypeDescriptor descriptor = FindDescriptor(connection.VPN.Application, connection.VPN.ApplicationSubType);
            if (descriptor == null)
                return false;

            return descriptor.IsOpened(connection);
        }

        /// <summary>
        /// Unknown types are reported as unsupported instead of being passed to SupportService.
        /// </summary>
        public static bool IsSupported(VPNConnection connection)
        {
            var descriptor = FindDescriptor(connection.Application, connection.ApplicationSubType);
            if (descriptor != null)
                return SupportService.IsSupported(descriptor);

            return false;
        }

        public static bool IsSupported(VPNApplication type, string subType)
        {
            var descriptor = FindDescriptor(type, subType);
            if (descriptor != null)
                return SupportService.IsSupported(descriptor);

            return false;
        }

        /// <summary>
        /// Applies credentials without prompting, generates any dynamic port and then calls the
        /// opener. Group tracking, logging, the wait, the auto-close timer and DynamicPort happen
        /// only when the result is opened but not yet Ready. Returns null when no opener matches.
        /// </summary>
        public static VpnResult OpenVPN(Connection connection)
        {
            VPNConnection vpn = connection.VPN;
            bool intergreted = CredentialTypeManager.ApplyCredentials(connection, connection.VPN.VPNCredentialConnectionID,
                CredentialRepositoryDestination.VPN, connection.VPN.PrivateVaultSearchString,
                CredentialResolveMode.NonInteractive);
            LogManager.LogDebug("VPN.CredentialManager.GetCredentialFromConnection:", DebugLevel.Assert);


            var opener = findOpener(vpn.Application, vpn.ApplicationSubType);
            if (opener == null)
            {
                LogManager.LogDebug("VPN.openVpn.FindOpener == null", DebugLevel.Assert);
                return null;
            }
            LogManager.LogDebug("VPN.openVpn.FindOpener != null", DebugLevel.Assert);
            // Runs before Open so the descriptor and host port already carry the new port when the
            // opener starts.
            int dynamicPort = generateDynamicPort(vpn, connection);
            LogManager.LogDebug("VPN.openVpn.GenerateDynamicPort", DebugLevel.Assert);
            var result = opener.Open(connection);

            if (result != null)
            {
                LogManager.LogDebug("VPN.openVpn.result != null", DebugLevel.Assert);
                // A result that failed to open or is already Ready is returned as is, and its
                // DynamicPort is left unset.
                if (!result.Opened || result.Ready)
                {
                    LogManager.LogDebug("VPN.openVpn.!result.Opened || result.Ready", DebugLevel.Assert);
                    return result;
                }

                if (vpn.GoOfflineOnConnect)
                {
                    LogManager.LogDebug("VPN.GegoOfflineOnConnect.GoOffline", DebugLevel.Assert);
                    OfflineManager.GoOffline(ConnectionManager.DataSource, true);
                    LogManager.LogDebug("openVpn.GoOfflineOnConnect.IsOnline", DebugLevel.Assert);
                }

                LogManager.LogVPNOpened(connection);

                if (!string.IsNullOrEmpty(vpn.VPNGroupName))
                {
                    AddVPNGroupOpened(connection, result);
                }
                LogManager.LogDebug("VPN.openVpn.LogManagerVPNOpened", DebugLevel.Assert);

                // Can block the caller for the configured wait before the method returns.
                OnVPNOpened(connection);


                // The auto-close timer is only created for a positive minute limit.
                if (vpn.CloseConnectionAfterTime > 0)
                {
                    ToDisconnectVPN todisconnect = new ToDisconnectVPN(connection);
                    _autocloses.Add(todisconnect);
                    todisconnect.StartTimer();
                }


                // Set to -1 when no dynamic port was generated.
                result.DynamicPort = dynamicPort;
            }

            LogManager.LogDebug("VPN.openVpn.Result", DebugLevel.Assert);
            return result;
        }
        /// <summary>
        /// Ignores a null add-on or one whose AddOnID is Guid.Empty.
        /// </summary>
        public static void RegisterAddOn(global::RemoteDesktopManager.AddOn.IVPNAddOn vpnAddOn, bool isAddOn)
        {
            if (vpnAddOn == null || vpnAddOn.AddOnID == Guid.Empty)
                return;

            AddOnVPNTypeDescriptor descriptor = new AddOnVPNTypeDescriptor(vpnAddOn) { IsAddOn = isAddOn };
            RegisterDescriptor(descriptor);
        }
        /// <summary>
        /// Converts milliseconds to whole seconds by integer division, so 3500 becomes 3.
        /// </summary>
        public static void ShowWaitVPN(int waitTime)
        {
            Kernel.UIService.ShowWaitingForVPN(waitTime / 1000);
        }
        /// <summary>
        /// Indicates if the VPN supports credentials.
        /// </summary>
        public static bool SupportCredentials(VPNApplication vpnApplication, string applicationSubType)
        {
            VPNTypeDescriptor descriptor = FindDescriptor(vpnApplication, applicationSubType);

            if (descriptor == null)
                return false;

            return descriptor.SupportCredentials;
        }

        /// <summary>
        /// Starts from the connection's own parameters. A custom ping host replaces the host, and a
        /// positive custom port also switches the method to a port check. Returns null for a null
        /// connection.
        /// </summary>
        public static Business.IsOnlineParameter ToVPNIsOnlineParameter(Connection connection)
        {
            if (connection == null)
                return null;

            Business.IsOnlineParameter retVal = connection.ToIsOnlineParameter();

            if (!string.IsNullOrEmpty(connection.VPN.PingCustomHost))
            {
                retVal.Host = connection.VPN.PingCustomHost;
            }

            if (connection.VPN.PingCustomPort > 0)
            {
                retVal.Port = connection.VPN.PingCustomPort;
                retVal.Method = PingConnectionMethod.Port;
            }

            retVal.PacketCount = OptionManager.Options.IsOnlineVPNPacketCount;

            return retVal;
        }

        #region Private Method

        /// <summary>
        /// A new group starts with a count of 1, and each later open of the same group adds one.
        /// </summary>
        private static void AddVPNGroupOpened(Connection connection, VpnResult vpnResult)
        {
            //ADD the vpn to the current vpn opened
            string vpnGroup = connection.VPN.VPNGroupName;
            var existing = GetVPNGroupOpened(vpnGroup);
            if (existing == null)
            {
                _groupOpenedVPN.Add(new VPNGroupOpened(vpnGroup, vpnResult));
            }
            else
            {
                existing.Count++;
            }
        }

        /// <summary>
        /// Compares names with exact case and returns the first match.
        /// </summary>
        private static VPNGroupOpened GetVPNGroupOpened(string vpnGroupName)
        {
            foreach (var item in _groupOpenedVPN)
                if (item.Name == vpnGroupName)
                    return item;

            return null;
        }

        /// <summary>
        /// Returns -1 when no dynamic port is requested, no descriptor matches, the type lacks
        /// dynamic-port support, or RandomPort gives a value of zero or less. Otherwise the port is
        /// written to the VPN descriptor and, if one exists, to the connection type's host port.
        /// </summary>
        private static int generateDynamicPort(VPNConnection vpn, Connection connection)
        {
            if (!connection.VPN.UseDynamicPort)
                return -1;

            VPNTypeDescriptor td = FindDescriptor(vpn.Application, vpn.ApplicationSubType);

            if (td != null)
            {
                if (td.SupportDynamicPort)
                {
                    int port = PortManager.RandomPort(RANDOM_PORT_MIN, RANDOM_PORT_MAX, true, true, true);

                    if (port <= 0)
                        return -1;

                    td.SetDynamicPort(connection, port);

                    ConnectionTypeDescriptor ctd = connection.GetConnectionTypeDescriptor();
                    if (ctd != null)
                    {
                        ctd.SetHostPort(connection, port);
                    }

                    return port;
                }
            }

            return -1;
        }
        /// <summary>
        /// Uses the same matching rule as Find, but over the openers list.
        /// </summary>
        private static VPNOpener findOpener(VPNApplication application, string applicationSubType)
        {
            foreach (var item in _openers)
            {
                if (item.Application != application)
                    continue;

                if (StringUtils.NullToEmpty(item.ApplicationSubType) != StringUtils.NullToEmpty(applicationSubType))
                    continue;
                return item;
            }

            return null;
        }
        /// <summary>
        /// An add-on descriptor whose CreateOpener returns null can still be found, but cannot be
        /// opened or closed.
        /// </summary>
        private static void RegisterDescriptor(VPNTypeDescriptor descriptor)
        {
            _descriptors.Add(descriptor);

            var opener = descriptor.CreateOpener();
            if (opener != null)
                _openers.Add(opener);
        }

        private static void OnVPNClosed(Connection connection)
        {
        }

        private static void OnVPNClosing(Connection connection)
        {
            if (connection == null)
                return;
        }
        /// <summary>
        /// Waits only for the two millisecond wait types, and skips the wait for offline VPNs and
        /// for existing sessions or gateways that point at a VPN-type entry.
        /// </summary>
        private static void OnVPNOpened(Connection connection)
        {
            if (connection == null)
                return;

            VPNConnection target = connection.VPN;

            if ((target.VPNConnectionWaitType == VPNConnectionWaitType.MilliSecond ||
                 target.VPNConnectionWaitType == VPNConnectionWaitType.DurationInMilliSecond))
            {
                //Skip wait if the connection is offline
                if (target.Application == VPNApplication.Offline)
                    return;

                if (target.Application == VPNApplication.ExistingSession ||
                    target.Application == VPNApplication.ExistingGateway)
                {
                    if (ConnectionManager.IsVPNType(target.ExistingSessionID, true))
                        return;
                }

                // Worked example: a delay of 2 and a session wait of 3 give 2000 + 500 + 3000 =
                // 5500 ms, which shows a 5-second wait. With both at 0 the total is 500, so the
                // method just sleeps.
                int retVal = OptionManager.Options.VPNOpenedDelay * 1000 + 500;

                // A session wait of -1 defers to the global option, and values below -1 add
                // nothing.
                if (target.ExistingSessionWaitTime > -1)
                {
                    if (target.ExistingSessionWaitTime > 0)
                        retVal += target.ExistingSessionWaitTime * 1000;
                }
                else if (target.ExistingSessionWaitTime == -1)
                {
                    if (OptionManager.Options.VPNExistingSessionWaitTime > 0)
                        retVal += OptionManager.Options.VPNExistingSessionWaitTime * 1000;
                }

                if (retVal > 1000)
                {
                    ShowWaitVPN(retVal);
                }
                else
                {
                    UIService.Sleep(retVal);
                    return;
                }
            }
        }
        #endregion

        /// <summary>
        /// Counts whole minutes on a one-minute timer and asks the user whether to close the VPN
        /// once the connection's limit is reached.
        /// </summary>
        private sealed class ToDisconnectVPN
        {
            private int _minutesElapsed;
            private Timer _timer = new Timer();
            public ToDisconnectVPN(Connection connection)
            {
                _timer.Elapsed += new ElapsedEventHandler(t_Elapsed);
                _timer.Interval = 60000; // one Minute
                // Stays disabled until StartTimer, so no tick runs before the entry is in
                // _autocloses.
                _timer.Enabled = false;
                VPNConnection = connection;
            }

            public int MinutesElapsed { get => _minutesElapsed; set => _minutesElapsed = value; }
            public Connection VPNConnection { get; private set; }

            /// <summary>
            /// Nulls the timer, so any StartTimer call after this returns without effect.
            /// </summary>
            public void Dispose()
            {
                _timer.Enabled = false;
                _timer.Dispose();
                _timer = null;
                VPNConnection = null;
            }

            public void StartTimer()
            {
                if (_timer == null)
                    return;
                _timer.Enabled = true;
            }

            /// <summary>
            /// The count is raised before the comparison. With a limit of 3, the first two ticks
            /// return and the third prompts because 3 is not greater than 3.
            /// </summary>
            void t_Elapsed(object sender, System.EventArgs e)
            {
                Console.WriteLine(MinutesElapsed);
                if (VPNConnection.VPN.CloseConnectionAfterTime > ++MinutesElapsed)
                    return;

                // The timer is stopped while the dialog is open, so ticks do not pile up during
                // the prompt.
                _timer.Enabled = false;

                try
                {
                    // OK forces the close past group counting, and CloseVPN removes this entry.
                    // None resets the count and restarts the timer. Cancel drops this watcher. Any
                    // other result leaves the timer stopped.
                    switch (UIService.ShowVPNAutocloseConfirmation(VPNConnection))
                    {
                        case System.Windows.Forms.DialogResult.OK:
                            VPNManager.CloseVPN(VPNConnection, true);
                            break;
                        case System.Windows.Forms.DialogResult.None:
                            MinutesElapsed = 0;
                            _timer.Enabled = true;
                            break;
                        case System.Windows.Forms.DialogResult.Cancel:
                            bool removed = VPNManager._autocloses.Remove(this);
                            Dispose();
                            break;
                    }
                }
                catch (Exception exception)
                {
                    // An exception from the dialog or the close is logged without being shown, and
                    // the timer stays stopped.
                    LogService.LogSilentError(exception);
                }
            }
        }
        /// <summary>
        /// Pairs a group name with the first result that opened it. Count starts at 1 and is
        /// changed by VPNManager as connections join and leave the group.
        /// </summary>
        private sealed class VPNGroupOpened
        {
            private int _count;
            private string _name;
            private VpnResult _vpnResult;

            public VPNGroupOpened(string name, VpnResult vpnResult)
            {
                Name = name;
                Count = 1;
                VpnResult = vpnResult;
            }


            public int Count { get => _count; set => _count = value; }
            public string Name { get => _name; private set => _name = value; }
            public VpnResult VpnResult { get => _vpnResult; private set => _vpnResult = value; }
        }
    }
}
