/*
 * Answers network questions for the app on Android: whether the device has a connection and of
 * what kind, whether a host answers a ping or accepts a TCP connection on a port, whether a URL
 * responds, and what the local and public addresses are. Platform managers and resolved names are
 * cached in static fields on first successful use. Connection objects are first screened by
 * CanCheckIsOnline, then turned into an IsOnlineParameter that IsOnline sends to either PingHost,
 * which starts a system ping process per attempt, or ScanPorts, which blocks on the asynchronous
 * IsPortReachable. WakeUp sends a Wake-on-LAN packet built from the connection's MAC address and
 * settings.
 */
using Android.Content;
using Android.Net;
using Android.Net.Wifi;
using Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using static Daldevel.RemoteDesktopManager.Kernel;
using System.Net;
using Net = System.Net;
using NetworkInformation = System.Net.NetworkInformation;
using Java.Net;
using System.Net.Sockets;
using System.Threading;
using System.IO;
using System.Threading.Tasks;
using Daldevel.Utils;
using StringBuilder = System.Text.StringBuilder;
using Android.App;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class PingManager
    {
        /// <summary>
        /// Filled lazily by DeviceConnectivityManager; stays null while the system service cannot
        /// be obtained, so every later access tries again.
        /// </summary>
        static ConnectivityManager _deviceConnectivityManager;
        /// <summary>
        /// Filled lazily by DeviceWifiManager, with the same retry-on-failure behaviour as the
        /// connectivity manager cache.
        /// </summary>
        static WifiManager _deviceWifiManager;
        /// <summary>
        /// Cached result of Dns.GetHostName; an empty value is treated as not yet fetched, so a
        /// failed lookup is retried next time.
        /// </summary>
        static string _localHostName;
        /// <summary>
        /// Null means the public address was never fetched; after any fetch attempt that reaches
        /// the parsing or error step it holds the text found or an empty string, and is not fetched
        /// again.
        /// </summary>
        private static string _publicIP;
        private const int CheckPortParTitle = 0;

        /// <summary>
        /// Availability results keyed by connection ID; the table itself is the lock object used by
        /// GetIsOnlineResult when reading it.
        /// </summary>
        static readonly Hashtable AvailabilityMethodResult = new Hashtable();
        /// <summary>
        /// Reports the Wi-Fi link speed (Android reports it in Mbps) only when the active network
        /// is Wi-Fi; any other network type, or a missing manager, gives 0.
        /// </summary>
        public static int Bandwidth
        {
            get
            {
                if (DeviceConnectivityManager == null || DeviceWifiManager == null) return 0;
                if (DeviceConnectionType == ConnectivityType.Wifi)
                {
                    return DeviceWifiManager.ConnectionInfo.LinkSpeed;
                }
                return 0;
            }
        }

        /// <summary>
        /// Falls back to Dummy both when the connectivity manager cannot be obtained and when there
        /// is no active network, so callers cannot tell those two cases apart.
        /// </summary>
        public static ConnectivityType DeviceConnectionType
        {
            get
            {
                if (DeviceConnectivityManager == null)
                {
                    return ConnectivityType.Dummy;
                }
                return DeviceConnectivityManager.ActiveNetworkInfo?.Type ?? ConnectivityType.Dummy;
            }
        }

        public static ConnectivityManager DeviceConnectivityManager
        {
            get
            {
                try
                {
                    // The null-coalescing assignment caches the service on first success; if
                    // GetSystemService throws, an error message naming the missing permission is
                    // shown and null is returned without caching.
                    return _deviceConnectivityManager ?? (_deviceConnectivityManager = (ConnectivityManager)Android.App.Application.Context.ApplicationContext.GetSystemService(Context.ConnectivityService));
                }
                catch (Exception)
                {
                    UIService.ShowErrorMessage(Properties.MsgResources.UnableGetConnectedStateDoYouHaveACCESS_NETWORK_STATEPermission, false);
                    return null;
                };
            }
        }

        public static WifiManager DeviceWifiManager
        {
            get
            {
                try
                {
                    // Same lazy caching as the connectivity manager: a failure shows a permission
                    // message, returns null and leaves the cache empty.
                    return _deviceWifiManager ?? (_deviceWifiManager = (WifiManager)Android.App.Application.Context.ApplicationContext.GetSystemService(Context.WifiService));
                }
                catch (Exception)
                {
                    var errorMessageFail = UIService.ShowErrorMessage(Properties.MsgResources.UnableGetWIFIManagerDoYouHaveACCESS_WIFI_STATEPermission, false);
                    return null;
                };
            }
        }

        /// <summary>
        /// Test a port query using <see cref="System.Net.Sockets.TcpClient"/>
        /// </summary>
        /// <param name="host"></param>
        /// <param name="port"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public static bool ExecutePortScan(string host, int port, int timeout)
        {
            // The timeout here is in seconds, because it becomes a TimeSpan of that many seconds;
            // a timeout of 3 waits up to 3 s for the connection.
            using (var client = new TcpClient())
            {
                // BeginConnect sits outside the try block, so an exception it throws immediately
                // reaches the caller instead of producing false.
                var connection = client.BeginConnect(host, port, null, null);
                var handle = connection.AsyncWaitHandle;

                try
                {
                    // If the wait handle is not signalled within the timeout, the pending connect
                    // is abandoned by closing the client and the port counts as closed.
                    if (!connection.AsyncWaitHandle.WaitOne(new TimeSpan(0, 0, timeout), false))
                    {
                        client.Close();
                        return false;
                    }

                    // EndConnect rethrows a refused or failed connection as an exception, which
                    // the catch turns into false; getting past it means the connect completed.
                    client.EndConnect(connection);
                }
                catch (Exception)
                {
                    return false;
                }
                finally
                {
                    // The wait handle is closed in every outcome, including the early timeout
                    // return.
                    handle.Close();
                }
            }

            return true;
        }

        /// <summary>
        /// Test a port query using <see cref="Daldevel.RemoteDesktopManager.Business.TcpClientHelper"/>
        /// </summary>
        /// <param name="host"></param>
        /// <param name="port"></param>
        /// <returns></returns>
        public static bool ExecutePortScan(string host, int port)
        {
            try
            {                
                // Only Java.Net.SocketException is caught below; any other exception from
                // connecting or closing reaches the caller.
                var tcpClient = new Business.TcpClientHelper(host, port, 10000).Connect();

                tcpClient.GetStream().Close();
                tcpClient.Close();
            }
            catch (Java.Net.SocketException)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Ping Google.com and assume if google is reachable, user internet connection is working
        /// </summary>
        public static bool HasActiveInternetConnection => IsUrlOnlineAndroid(Environment.GetEnvironmentVariable("RDM_INTERNET_CHECK_URL") ?? "http://127.0.0.1/generate_204");

        /// <summary>
        /// Check the current data connection, returns false if wifi.
        /// </summary>
        public static bool IsDataConnectionMobile
        {
            // True only for a connected active network whose type is one of the mobile variants;
            // no manager, no active network, a disconnected network or Wi-Fi all give false.
            get
            {
                var xm = DeviceConnectivityManager;
                if (xm == null)
                    return false;
                var activeNetwork = xm.ActiveNetworkInfo;
                if (activeNetwork == null)
                    return false;
                if (!activeNetwork.IsConnected)
                    return false;
                var xt = activeNetwork.Type;
                switch (xt)
                {
                    case ConnectivityType.Mobile:
                    case ConnectivityType.MobileMms:
                    case ConnectivityType.MobileSupl:
                    case ConnectivityType.MobileDun:
                    case ConnectivityType.MobileHipri:
                        return true;
                    case ConnectivityType.Wifi:
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// True only when the connectivity manager exists and reports a connected active network.
        /// </summary>
        public static bool IsNetworkAvailable
        {
            get
            {
                if (DeviceConnectivityManager == null)
                {
                    return false;
                }
                var netinfo = DeviceConnectivityManager.ActiveNetworkInfo;
                if (netinfo != null && netinfo.IsConnected)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public static bool IsOnline(Business.Connection connection)
        {
            if (connection == null || string.IsNullOrEmpty(connection.Host))
            {
                return false;
            }

            var availabilityCheck = connection.ToIsOnlineParameter();

            // Any method chosen by ToIsOnlineParameter is overwritten: a positive port means a
            // port scan, otherwise a ping.
            availabilityCheck.Method = availabilityCheck.Port > 0 ? PingConnectionMethod.ScanPort : PingConnectionMethod.Ping;

            return IsOnline(availabilityCheck);
        }

        /// <summary>
        /// Test using native Java methods
        /// </summary>
        /// <param name="host"></param>
        /// <param name="msTimeout"></param>
        /// <returns></returns>
        public static bool IsPingReachable(string host, int msTimeout = 1000)
        {
            // If PingService cannot resolve the host, the original text is handed to ping
            // unchanged.
            var resolvedHost = Kernel.PingService.ResolveHostIP(host) ?? host;

            // Starts one system ping process sending a single packet; the caller's wait below is
            // governed by msTimeout, separately from the ping options.
            var javaProcess = Java.Lang.Runtime.GetRuntime().Exec(new[] { "ping", "-c", "1", "-W", "5", resolvedHost });

            var task = javaProcess.WaitForAsync();

            // Waits at most msTimeout milliseconds for the process to exit; with the default 1000,
            // a ping that has not finished after 1 s counts as unreachable.
            var exited = task.Wait(msTimeout);

            // Success requires the process to have exited within the wait and returned exit code
            // 0, which ping uses when a reply arrived.
            var success = task.IsCompleted && task.Result == 0;

            // The process is destroyed whether it finished or not, so a slow ping does not keep
            // running after the answer is decided.
            javaProcess.Destroy();

            return success;
        }

        /// <summary>
        /// Test using native Java methods and returns <see cref="PingResult"/>
        /// </summary>
        /// <param name="host"></param>
        /// <param name="msTimeout"></param>
        /// <returns></returns>
        public static PingResult IsPingReachableStopWatch(string host, int msTimeout = 1000)
        {
            var resolvedHost = Kernel.PingService.ResolveHostIP(host) ?? host;

            var stopWatch = new Stopwatch();

            stopWatch.Start();

            var javaProcess = Java.Lang.Runtime.GetRuntime().Exec(new[] { "ping", "-c", "1", "-W", "5", resolvedHost });

            var task = javaProcess.WaitForAsync();

            var exited = task.Wait(msTimeout);

            // Elapsed time is taken right after the bounded wait, so it covers process start-up as
            // well as the ping and is roughly capped by msTimeout on a timeout.
            var elapsedTime = (int)stopWatch.ElapsedMilliseconds;

            stopWatch.Reset();

            var success = task.IsCompleted && task.Result == 0;

            javaProcess.Destroy();

            return new PingResult(resolvedHost, success, elapsedTime);
        }
        #region Port & Ping

        /// <summary>
        /// Test using <see cref="Java.Net.Socket.ConnectAsync(Java.Net.SocketAddress, int)"/>
        /// </summary>
        /// <param name="host"></param>
        /// <param name="port"></param>
        /// <param name="msTimeout"></param>
        /// <returns></returns>
        public static async Task<bool> IsPortReachable(string host, int port = 80, int msTimeout = 1000)
        {
            // The resolved address is used when available, else the raw host; an empty result or
            // no active network returns false before any socket work.
            var resolvedHost = Kernel.PingService.ResolveHostIP(host)?.ToString() ?? host;

            if (string.IsNullOrEmpty(resolvedHost) || !IsNetworkAvailable)
            {
                return false;
            }

            var task = await Task.Run(async () =>
            {
                // Building an InetSocketAddress from a name may perform a DNS lookup, so it runs
                // on its own task and is given at most msTimeout milliseconds.
                var resolveAddress = Task.Run(() => new InetSocketAddress(resolvedHost, port));

                resolveAddress.Wait(msTimeout);

                // A lookup still running after msTimeout counts as unreachable; the lookup task is
                // left to finish in the background.
                if (!resolveAddress.IsCompleted)
                {
                    return false;
                }

                var address = resolveAddress.Result;

                using (var socket = new Java.Net.Socket())
                {
                    try
                    {
                        // Connect is bounded by msTimeout as well, so the whole check can take up
                        // to about twice msTimeout; any connect failure is returned as false.
                        await socket.ConnectAsync(address, msTimeout);

                        return true;
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
            }).ConfigureAwait(false);

            return task;
        }

        #endregion
        /// <summary>
        /// Returns false immediately when no network is active, without attempting a request.
        /// </summary>
        public static bool IsUrlOnlineAndroid(string url)
        {
            if (!IsNetworkAvailable) return false;
            try
            {
                // The HTTP request runs on a thread-pool task because Android does not allow
                // network access on the main thread; the caller still blocks until it ends.
                Task<bool> task = Task.Run(() => {
                    try
                    {
                        var connection = (HttpURLConnection)new URL(url).OpenConnection();
                        connection.SetRequestProperty("User-Agent", "Test");
                        connection.SetRequestProperty("Connection", "close");
                        // Connect and read are each limited to 2000 ms, which bounds how long the
                        // unconditional Wait below can block.
                        connection.ConnectTimeout = 2000;
                        connection.ReadTimeout = 2000;
                        connection.Connect();
                        // Both 200 and 204 count as online, so a no-content check URL is accepted;
                        // any other status or any exception gives false.
                        return connection.ResponseCode == 200 || connection.ResponseCode == 204;
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogSilentError(ex);
                        return false;
                    }
                });
                task.Wait();
                var hasConnection = task.Result;
                return hasConnection;
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
                return false;
            }
        } 
        /// <summary>
        /// Global option that decides availability checks for connections that pass every
        /// per-connection test in CanCheckIsOnline.
        /// </summary>
        public static bool CheckForServerAvailability => OptionManager.Options.CheckForServerAvailability;

        public static string HostName
        {
            get
            {
                try
                {
                    if (string.IsNullOrEmpty(_localHostName))
                    {
                        _localHostName = Dns.GetHostName();
                    }
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                    _localHostName = string.Empty;
                }

                return _localHostName;
            }
        }

        public static string LocalIP
        {
            get
            {
                try
                {
                    foreach (IPAddress address in Dns.GetHostEntry(HostName).AddressList)
                    {
                        // Only IPv4 (InterNetwork) addresses are considered; the first one in the
                        // DNS list wins, and no IPv4 entry or a lookup failure yields an empty
                        // string.
                        if (address.AddressFamily.ToString() == "InterNetwork")
                        {
                            // return first InterNetwork IP
                            return address.ToString();
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                }
                return string.Empty;
            }
        }

        public static string PublicIP
        {
            get
            {
                // Once set, the cached value is returned even when it is empty from an earlier
                // failure.
                if (_publicIP != null)
                {
                    return _publicIP;
                }

                try
                {
                    string externalip;
                    using (WebResponse response = WebRequest.Create("http://whatismyip.org").GetResponse())
                    {
                        var responseStream = response.GetResponseStream();
                        if (responseStream == null)
                        {
                            // A missing response stream returns empty without setting the cache,
                            // so the next access fetches again.
                            return string.Empty;
                        }
                        using (var reader = new StreamReader(responseStream))
                        {
                            externalip = reader.ReadToEnd();
                        }
                    }

                    // The address is taken as the text between the 9-character label "Address: "
                    // and the last closing body tag; for a body ending in "Address: X</body>",
                    // first points at X and the substring length is last minus first.
                    var first = externalip.IndexOf("Address: ") + 9;
                    var last = externalip.LastIndexOf("</body>", StringComparison.Ordinal);

                    _publicIP = externalip.Substring(first, last - first);
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                    // Any failure, including a response without the expected markers, is logged
                    // and cached as an empty string.
                    _publicIP = string.Empty;
                }

                return _publicIP;
            }
        }

        /// <summary>
        /// Returns false for connection types and settings where availability is not checked:
        /// several entry types that are not hosts, RDP behind a gateway, a disabled ping mode, and
        /// add-on sessions the add-on manager recognizes; every other connection follows the global
        /// CheckForServerAvailability option.
        /// </summary>
        public static bool CanCheckIsOnline(Business.Connection connection)
        {
            if (connection == null)
            {
                return false;
            }

            if (connection.ConnectionType == ConnectionType.Telnet)
            {
                return false;
            }

            // An RDP entry with a gateway host is skipped because the target is reached through
            // the gateway rather than directly.
            if (connection.ConnectionType == ConnectionType.RDP)
            {
                if (!string.IsNullOrEmpty(connection.RDP.GatewayHostname))
                {
                    return false;
                }
            }

            if (connection.ConnectionType == ConnectionType.CredentialsPlaceHolder)
            {
                return false;
            }

            if (connection.ConnectionType == ConnectionType.CredentialFile)
            {
                return false;
            }

            if (connection.ConnectionType == ConnectionType.CustomLink)
            {
                return false;
            }

            if (connection.PingConnectionMode == PingConnectionMode.Disabled)
            {
                return false;
            }

            if (connection.PingConnectionMode == PingConnectionMode.Disabled)
            {
                return false;
            }            

            if (connection.ConnectionType == ConnectionType.AddOn)
            {
                // Only add-on connections that AddOnManager identifies as this session kind are
                // excluded; other add-ons continue to the remaining checks.
                if (AddOnManager.IsAzureExplorerSession(connection))
                {
                    return false;
                }
            }

            if (connection.ConnectionType == ConnectionType.DNSUpdate)
            {
                return false;
            }

            if (connection.ConnectionType == ConnectionType.VNCEmbedded)
            {
                return false;
            }

            if (connection.ConnectionType == ConnectionType.CredManager)
            {
                return false;
            }

            if (connection.ConnectionType == ConnectionType.Folder)
            {
                return false;
            }

            if (connection.ConnectionType == ConnectionType.SSMS)
            {
                return false;
            }

            return CheckForServerAvailability;

        }

        /// <summary>
        /// Calls the two-argument overload with error messages turned off, so a failed lookup gives
        /// back the original host instead of null.
        /// </summary>
        public static string GetHostName(Business.Connection connection)
        {
            return GetHostName(connection.Host, false);
        }

        public static string GetHostName(string host, bool showErrorMessage)
        {
            try
            {
                IPAddress ip;
                // Only a literal IP address is looked up in reverse; a name is returned as given,
                // without any resolution.
                if (IPAddress.TryParse(host, out ip))
                {
                    // do not resolve dns alias
                    host = Dns.GetHostEntry(ip.ToString()).HostName;
                }

                return host;
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
                // With showErrorMessage true, a failed lookup shows a message and returns null;
                // otherwise the original host is returned, since the assignment in the try block
                // never ran.
                if (showErrorMessage)
                {
                    var errorMessageFail = UIService.ShowErrorMessage(Properties.MsgResources.UnableToResolveHostName + host, false);
                }
                else
                {
                    return host;
                }
                return null;
            }
        }

        /// <summary>
        /// Unknow means the connection is not eligible for checks; NotOnNetwork is returned both
        /// for an unsupported protocol and when no result has been stored for the connection's ID.
        /// </summary>
        public static ConnectionIsAvailable GetIsOnlineResult(Business.Connection connection)
        {
            if (connection == null || !CanCheckIsOnline(connection))
            {
                return ConnectionIsAvailable.Unknow;
            }

            if (!Macros.Protocol.IsConnectionSupported(connection.ConnectionType, connection.ConnectionSubType))
            {
                return ConnectionIsAvailable.NotOnNetwork;
            }

            // Reads under the same lock object as the table so lookup and read happen together.
            lock (AvailabilityMethodResult)
            {
                if (!AvailabilityMethodResult.ContainsKey(connection.ID))
                {
                    return ConnectionIsAvailable.NotOnNetwork;
                }
                return (ConnectionIsAvailable)AvailabilityMethodResult[connection.ID];
            }
        }

        public static bool IsOnline(Business.IsOnlineParameter parameters)
        {
            switch (parameters.Method)
            {
                // Despite the method name, only one test runs: a ping when there is no positive
                // port, otherwise a port scan alone.
                case PingConnectionMethod.PingThenScanPort:
                    if (parameters.Port <= 0)
                    {
                        return PingHost(parameters);
                    }
                    return ScanPorts(parameters);                    
                case PingConnectionMethod.Ping:
                    return PingHost(parameters);
                case PingConnectionMethod.ScanPort:
                    return ScanPorts(parameters);                    
            }

            // Any method value not handled above is treated as offline.
            return false;
        }

        public static string IsOnlineAlternateHostList(Business.Connection connection, IEnumerable<string> alternateHostList, PingConnectionMethod method)
        {
            // One parameter object is reused for every candidate, which is why the host and its
            // resolved address are reset on each pass.
            var availabilityCheck = connection.ToIsOnlineParameter();
            availabilityCheck.Method = method;
            foreach (var host in alternateHostList)
            {
                // Each alternate host may contain variables, which are expanded against the
                // connection before display and testing.
                var varFormated = VariableManager.FormatAddhoc(host, false, connection, 0);
                var messageCheckingHost = Daldevel.RemoteDesktopManager.Properties.MsgResources.PingingHostSpace + varFormated;

                if (availabilityCheck.Method == PingConnectionMethod.ScanPort)
                {
                    messageCheckingHost = Daldevel.RemoteDesktopManager.Properties.MsgResources.ScanningPortSpace + varFormated;
                }

                string result = null;

                // The check runs inside a wait-progress display; the result variable is read only
                // after ShowWaitProgress returns.
                UIService.ShowWaitProgress(messageCheckingHost, () =>
                {
                    Kernel.UIService.Sleep(300);
                    availabilityCheck.Host = varFormated;
                    // Clearing the resolved address keeps the previous candidate's resolution from
                    // being reused for the new host.
                    availabilityCheck.ResolvedHostIP = null;
                    if (PingManager.IsOnline(availabilityCheck))
                    {
                        result = varFormated;
                    }
                }, null);

                // The first reachable expanded host is returned at once; later candidates are not
                // tried, and null means none answered.
                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike IsUrlOnlineAndroid, only status 200 counts; error statuses make GetResponse
        /// throw, and every exception, including the 2000 ms timeout, gives false.
        /// </summary>
        public static bool IsUrlOnline(string url)
        {
            try
            {
                var req = (HttpWebRequest)WebRequest.Create(url);
                req.Timeout = 2000;

                using (var x = (HttpWebResponse)req.GetResponse())
                {
                    if ((int)x.StatusCode == 200)
                    {
                        return true;
                    }
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Null, empty or malformed input makes IPAddress.Parse throw, which the catch turns into
        /// false.
        /// </summary>
        public static bool IsValidIP(string fromIp)
        {
            try
            {
                return !string.IsNullOrEmpty(IPAddress.Parse(fromIp).ToString());
            }
            catch
            {
                return false;

            }
        }

        public static IPAddress ResolveHostIP(string host)
        {
            // Any port suffix is removed first, so a host with a port resolves the same as the
            // bare host.
            host = Daldevel.RemoteDesktopManager.Business.BusinessHelper.TrimPort(host);
            if (string.IsNullOrEmpty(host))
            {
                return null;
            }
            
            try
            {
                // A literal address is returned directly without DNS; a parse failure just moves
                // on to the lookup.
                return IPAddress.Parse(host);
            }
            catch
            {
                // expected exception
            }

            try
            {
                // Only the first address DNS returns is used; a failed lookup or an empty list
                // throws and leads to null.
                IPAddress ipa = Dns.GetHostAddresses(host)[0];
                if (ipa != null)
                    return ipa;
            }
            catch
            {
                // expected exception
            }
            return null;
        }
        /// <summary>
        /// Returns true once the magic packet has been handed to WakeOnLANManager without an
        /// exception; it does not show that the machine actually woke.
        /// </summary>
        public static bool WakeUp(Business.Connection connection)
        {
            string mac = connection.MetaInformation.MAC;

            if (string.IsNullOrEmpty(mac))
            {
                return false;
            }

            byte[] macBytesArray;
            // A MAC address that cannot be converted to bytes shows a message naming the value and
            // stops before anything is sent.
            if (!MACAddressUtils.TryConvertToByteArray(mac, out macBytesArray))
            {
                var errorMessageFail = Kernel.UIService.ShowErrorMessage(
                    string.Format(Properties.MsgResources.MACAddressMustContain6BytesSeparatedByColonX, mac),
                    false);
                return false;
            }

            // The broadcast address comes from the connection, then from the global option, and is
            // null when neither parses.
            bool success = System.Net.IPAddress.TryParse(connection.WakeOnLANBroadcastIPAddress, out var broadcastIPAddress);
            if (!success)
            {
                success = System.Net.IPAddress.TryParse(OptionManager.Options.WakeOnLANBroadcastIPAddress, out broadcastIPAddress);
            }

            if (!success)
            {
                broadcastIPAddress = null; // WakeOnLANManager's broadcast address
            }

            // A positive port on the connection wins; zero or a negative value falls back to the
            // global Wake-on-LAN port.
            var port = connection.WakeOnLANPort > 0
                ? connection.WakeOnLANPort
                : OptionManager.Options.WakeOnLanPort;

            try
            {
                WakeOnLANManager.SendMagicPacket(new SendMagicPacketParameters
                {
                    MacAddress = macBytesArray,
                    BroadcastIPAddress = broadcastIPAddress,
                    Port = port
                });

                return true;
            }
            catch (Exception e)
            {
                LogManager.LogSilentError(e);
                LogManager.LogDebug("Unable to wake up : " + mac + " ", DebugLevel.Error, false);
                return false;
            }
        }

        private static bool ScanPorts(Business.IsOnlineParameter parameters)
        {
            // A port written into the host takes precedence over parameters.Port; if ExtractPort
            // yields 3389 for the host while Port is 22, 3389 is scanned, and if neither is at
            // least 1 the result is false.
            var port = Business.BusinessHelper.ExtractPort(parameters.Host, -1);
            if (port < 1)
            {
                port = parameters.Port;
            }

            if (port < 1)
            {
                return false;
            }

            var host = Business.BusinessHelper.TrimPort(parameters.Host);
            try
            {
                // Blocks on the async check with a fixed 1000 ms timeout; exceptions, including
                // ones wrapped by Result, are logged and turn into false.
                return IsPortReachable(host, port, 1000).Result;
            }
            catch (Exception e)
            {
                LogManager.LogDebug(e);
                return false;
            }
        }

        /// <summary>
        /// Maps one ping attempt to a three-way result: NotOnNetwork for an empty host after
        /// trimming the port, Invalid when the ping fails, Available when it succeeds.
        /// </summary>
        private static ConnectionIsAvailable InternalPingHost(Business.IsOnlineParameter parameters, int timeout = 500)
        {
            var host = Business.BusinessHelper.TrimPort(parameters.Host);

            if (string.IsNullOrEmpty(host))
            {
                return ConnectionIsAvailable.NotOnNetwork;
            }

            if (!IsPingReachable(host, timeout))
            {
                return ConnectionIsAvailable.Invalid;
            }

            return ConnectionIsAvailable.Available;
        }

        private static bool PingHost(Business.IsOnlineParameter parameters)
        {
            if (string.IsNullOrEmpty(parameters.Host))
            {
                return false;
            }
            // Each attempt starts a new ping process with a 500 ms wait, and the loop stops at the
            // first success; with PacketCount 3 and no replies, three processes run and up to
            // about 1.5 s is spent waiting, while a PacketCount of zero or less returns false
            // without pinging.
            for (var i = 0; i < parameters.PacketCount; i++)
            {
                var result = InternalPingHost(parameters, 500);

                if (result == ConnectionIsAvailable.Available)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Immutable outcome of IsPingReachableStopWatch: the address or name actually pinged,
        /// whether it answered, and the milliseconds measured up to the end of the bounded wait.
        /// </summary>
        public class PingResult
        {
            public PingResult(string hostname, bool success, int milliseconds)
            {
                Hostname = hostname;
                Success = success;
                Milliseconds = milliseconds;
            }

            public string Hostname { get; private set; }

            public int Milliseconds { get; private set; }

            public bool Success { get; private set; }
        }

    }


}
