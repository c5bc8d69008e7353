using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Daldevel.RemoteDesktopManager.Managers;
using Xunit;

namespace RemoteDesktopManager.Tests
{
    public class NetworkTests
    {
        public NetworkTests()
        {
            CoreServices.Initialize();
        }

        private static List<byte[]> ReceiveAll(UdpClient listener)
        {
            var packets = new List<byte[]>();
            var remote = new IPEndPoint(IPAddress.Any, 0);
            listener.Client.ReceiveTimeout = 500;
            try
            {
                while (true)
                {
                    packets.Add(listener.Receive(ref remote));
                }
            }
            catch (SocketException)
            {
            }
            return packets;
        }

        [Fact]
        public void WakeOnLanMagicPacketIsReceivedOnLoopback()
        {
            using (var listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                int port = ((IPEndPoint)listener.Client.LocalEndPoint).Port;
                byte[] mac = { 0x00, 0x11, 0x22, 0x33, 0x44, 0x55 };

                WakeOnLANManager.SendMagicPacket(new SendMagicPacketParameters { MacAddress = mac, BroadcastIPAddress = IPAddress.Loopback, Port = port });

                var packets = ReceiveAll(listener);
                // three to the given address, three more to the broadcast address (loopback here)
                Assert.Equal(6, packets.Count);
                var expected = Enumerable.Repeat((byte)0xFF, 6).Concat(Enumerable.Repeat(mac, 16).SelectMany(m => m)).ToArray();
                Assert.All(packets, p => Assert.Equal(expected, p));
            }
        }
    }
}
