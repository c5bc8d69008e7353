/*
 * Caches the machine's public IP, fetched once from a web service, and checks whether a host
 * string refers to this machine. The static constructor starts a one-second timer, and
 * PublicIPTimer_Elapsed counts its ticks. At 3600 ticks it clears the cached value, so the next
 * GetPublicIPAddress call downloads the address again. The timer handler and the getter share
 * publicIPAddress and publicIPTimerCount.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Timers;

namespace Daldevel.Utils
{
    public static class NetworkUtils
    {
        static NetworkUtils()
        {
            var publicIPTimer = new System.Timers.Timer { Interval = 1000 };
            publicIPTimer.Elapsed += PublicIPTimer_Elapsed;
            publicIPTimer.Start();
        }

        private static int publicIPTimerCount = 0;

        private static void PublicIPTimer_Elapsed(object sender, EventArgs e)
        {
            //Delete public IP cache after one hour
            publicIPTimerCount++;

            if (publicIPTimerCount < 3600)
            {
                return;
            }

            publicIPTimerCount = 0;
            publicIPAddress = null;
        }

        /// <summary>
        /// Null means fetch on the next call. String.Empty records a failed fetch and is returned
        /// as is until the timer clears it, so a failure is not retried for up to an hour.
        /// </summary>
        private static string publicIPAddress;

        public static string GetPublicIPAddress()
        {
            if (publicIPAddress != null)
            {
                return publicIPAddress;
            }

            try
            {
                var client = new System.Net.WebClient();

                var ip = client.DownloadString("https://ipcheck.example/");

                var reg = new System.Text.RegularExpressions.Regex("((\\d)+(\\.)*)+");
                // Keeps the first run of digits and dots in the response. A response with no
                // digits makes Matches[0] throw, and the catch below handles it.
                ip = reg.Matches(ip)[0].ToString();

                publicIPAddress = ip;
                return ip;
            }
            catch (Exception)
            {
                //an error occurred while retrieving the public IP
                publicIPAddress = String.Empty;
                return String.Empty;
            }
        }

        public static bool IsCurrentMachine(string hostname)
        {
            if (String.IsNullOrEmpty(hostname))
            {
                return false;
            }

            try
            {
                IPAddress check;

                // IP literals are checked against loopback and against every unicast address of
                // every interface. Names are only compared, ignoring case, to "localhost" and the
                // machine name, with no DNS lookup, so a fully qualified name of this machine
                // returns false.
                if (IPAddress.TryParse(hostname, out check))
                {
                    if (IPAddress.IsLoopback(check))
                    {
                        return true;
                    }

                    var allInterfaces = NetworkInterface.GetAllNetworkInterfaces();

                    foreach (var it in allInterfaces)
                    {
                        var props = it.GetIPProperties();

                        if (props == null)
                        {
                            continue;
                        }

                        foreach (var ifaceAddr in props.UnicastAddresses)
                        {
                            if (check.Equals(ifaceAddr.Address))
                            {
                                return true;
                            }
                        }
                    }
                }
                else
                {
                    if (String.Compare("localhost", hostname, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return true;
                    }

                    if (String.Compare(Environment.MachineName, hostname, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return true;
                    }
                }
            }
            catch
            {
            }

            // Any exception from enumerating interfaces also ends here as false.
            return false;
        }
    }
}
