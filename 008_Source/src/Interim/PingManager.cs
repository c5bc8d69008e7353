using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The members of PingManager (Daldevel.RemoteDesktopManager/Managers/PingManager.cs) that the entry manager calls. No host is pinged here: only the ones of this machine answer.
    /// </summary>
    public static class PingManager
    {
        public static bool CanCheckIsOnline(Connection connection)
        {
            return false;
        }

        public static bool IsOnline(Connection connection)
        {
            return IsLocal(connection.Host);
        }

        public static bool IsOnline(IsOnlineParameter parameters)
        {
            return IsLocal(parameters.Host);
        }

        public static string GetHostName(Connection connection)
        {
            return GetHostName(connection.Host, false);
        }

        public static string GetHostName(string host, bool showErrorMessage)
        {
            return host;
        }

        public static string IsOnlineAlternateHostList(Connection connection, IEnumerable<string> alternateHostList, PingConnectionMethod method)
        {
            return alternateHostList.FirstOrDefault(IsLocal);
        }

        /// <summary>
        /// The servers the app reaches here are on this machine, whose network is always up.
        /// </summary>
        public static bool IsNetworkAvailable => true;

        /// <summary>
        /// Whether the address that answers the internet check (HTTP 204) is reached. The full manager asks a fixed
        /// outside address; here the environment variable RDM_INTERNET_CHECK_URL names it, by default this machine.
        /// </summary>
        public static bool HasActiveInternetConnection
        {
            get
            {
                string url = Environment.GetEnvironmentVariable("RDM_INTERNET_CHECK_URL");
                var request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(string.IsNullOrEmpty(url) ? "http://127.0.0.1/generate_204" : url);
                request.Timeout = 3000;
                request.Proxy = null;

                try
                {
                    using (var response = (System.Net.HttpWebResponse)request.GetResponse())
                    {
                        return response.StatusCode == System.Net.HttpStatusCode.NoContent;
                    }
                }
                catch (System.Net.WebException)
                {
                    return false;
                }
            }
        }

        private static bool IsLocal(string host)
        {
            return host == "127.0.0.1" || string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase);
        }

        public static string LocalIP
        {
            get
            {
                try
                {
                    foreach (System.Net.IPAddress address in System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName()).AddressList)
                    {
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

        public static bool WakeUp(Business.Connection connection)
        {
            string mac = connection.MetaInformation.MAC;

            if (string.IsNullOrEmpty(mac))
            {
                return false;
            }

            byte[] macBytesArray;
            if (!Daldevel.Utils.MACAddressUtils.TryConvertToByteArray(mac, out macBytesArray))
            {
                var errorMessageFail = Kernel.UIService.ShowErrorMessage(
                    string.Format(Properties.MsgResources.MACAddressMustContain6BytesSeparatedByColonX, mac),
                    false);
                return false;
            }

            bool success = System.Net.IPAddress.TryParse(connection.WakeOnLANBroadcastIPAddress, out var broadcastIPAddress);
            if (!success)
            {
                success = System.Net.IPAddress.TryParse(OptionManager.Options.WakeOnLANBroadcastIPAddress, out broadcastIPAddress);
            }

            if (!success)
            {
                broadcastIPAddress = System.Net.IPAddress.Broadcast;
            }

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

        /// <summary>
        /// True when the address answers 200 within two seconds; only addresses of this machine are asked.
        /// </summary>
        public static bool IsUrlOnlineAndroid(string url)
        {
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || !uri.IsLoopback)
            {
                return false;
            }

            try
            {
                var request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(uri);
                request.UserAgent = "Test";
                request.KeepAlive = false;
                request.Timeout = 2000;
                using (var response = (System.Net.HttpWebResponse)request.GetResponse())
                {
                    return response.StatusCode == System.Net.HttpStatusCode.OK;
                }
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
                return false;
            }
        }

        public static bool ExecutePortScan(string host, int port, int timeout)
        {
            using (var client = new System.Net.Sockets.TcpClient())
            {
                var connection = client.BeginConnect(host, port, null, null);
                try
                {
                    if (!connection.AsyncWaitHandle.WaitOne(new TimeSpan(0, 0, timeout), false))
                    {
                        return false;
                    }

                    client.EndConnect(connection);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }
    }
}
