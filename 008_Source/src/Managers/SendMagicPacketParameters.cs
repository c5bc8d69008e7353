using System.Net;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// What a Wake-on-LAN magic packet is sent with: the target's MAC address, where it is broadcast, and how often.
    /// </summary>
    public class SendMagicPacketParameters
    {
        public byte[] MacAddress { get; set; }

        public IPAddress BroadcastIPAddress { get; set; }

        public int Port { get; set; }

        public int SendCount { get; set; } = 3;
    }
}
