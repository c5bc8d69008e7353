using static Daldevel.RemoteDesktopManager.Kernel;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace Daldevel.RemoteDesktopManager.Managers
{
	public static class WakeOnLANManager
	{
		// Default count
		private const int DefaultSendCount = 3;

		/// <summary>
		/// Read once when the type initialises. A missing or unparsable value falls back to
		/// 255.255.255.255.
		/// </summary>
		private static readonly IPAddress BroadcastAddress = IPAddress.TryParse(Environment.GetEnvironmentVariable("RDM_WAKEONLAN_BROADCAST"), out var address) ? address : IPAddress.Broadcast;

		#region Magic

		/// <summary>
		/// Sends the magic packet.
		/// </summary>
		/// <param name="macAddress">Mac Address</param>
		/// <param name="broadcastIPAddress">Broadcast Address</param>
		/// <param name="port">Port number</param>
		/// <param name="sendCount">Send Count</param>
		public static void SendMagicPacket(byte[] macAddress, IPAddress broadcastIPAddress, int port, int sendCount)
		{
			// Invalid input is ignored silently: the MAC must be exactly 6 bytes and the port at
			// least 1.
			if ((null == macAddress) || (6 != macAddress.Length) || (port < 1))
				return;

			Byte[] magicPacketBuffer = GetMagicPacketBuffer(macAddress);
			UdpClient udpClient = new UdpClient();

			broadcastIPAddress = broadcastIPAddress ?? BroadcastAddress;
			udpClient.EnableBroadcast = true;

			// Connect on UDP only sets the default destination so Send can omit the endpoint.
			udpClient.Connect(broadcastIPAddress, port);

			try
			{


				// A sendCount of zero or less sends nothing from any overload.
				for (int i = 0; i < sendCount; i++)
				{
					var count = udpClient.Send(magicPacketBuffer,
															magicPacketBuffer.Length);
				}
			}
			catch (Exception ex)
			{
				LogManager.LogError(ex);
			}


			// After the targeted send, the same packet also goes to the default broadcast on the
			// given port and on port 7. One call therefore sends up to 3 × sendCount datagrams.
			SendMagicPacket(macAddress, port, sendCount);
			SendMagicPacket(macAddress, 7, sendCount);
		}

		public static void SendMagicPacket(byte[] macAddress, int port, int sendCount)
		{
			if ((null == macAddress) || (6 != macAddress.Length) || (port < 1))
				return;

			Byte[] magicPacketBuffer = GetMagicPacketBuffer(macAddress);
			UdpClient udpClient = new UdpClient();

			udpClient.EnableBroadcast = true;

			// Always targets the default broadcast address, never a caller-supplied one.
			udpClient.Connect(BroadcastAddress, port);


			try
			{
				for (int i = 0; i < sendCount; i++)
				{
					udpClient.Send(magicPacketBuffer,
												  magicPacketBuffer.Length);
				}
			}
			catch (Exception ex)
			{
				LogManager.LogError(ex);
			}
		}

		public static void SendMagicPacket(SendMagicPacketParameters parameters)
		{
			if (parameters == null)
				return;

			SendMagicPacket(parameters.MacAddress, parameters.BroadcastIPAddress, parameters.Port, parameters.SendCount);
		}

		/// <summary>
		/// Sends the magic packet.
		/// </summary>
		/// <param name="macAddress">Mac Address</param>
		/// <param name="broadcastIPAddress">Broadcast Address</param>
		/// <param name="port">Port number</param>
		public static void SendMagicPacket(byte[] macAddress, IPAddress broadcastIPAddress, int port)
		{
			SendMagicPacket(macAddress, broadcastIPAddress, port, DefaultSendCount);
		}

		private static byte[] GetMagicPacketBuffer(byte[] aMacAddress)
		{
			// Prepare a magic packet
			// which is a 102 bytes array
			// with 6 bytes with 0xff (FF FF FF FF FF FF)
			// followed by the MAC address repeated 16 times
			// see: http://en.wikipedia.org/wiki/Wake-on-LAN for further information
			var list = new List<byte>(102);

			for (int i = 0; i < 6; i++)
			{
				list.Add(0xFF);
			}

			// 16 copies of 6 bytes make 96 bytes, which after the 6-byte header gives the 102-byte
			// capacity.
			for (int i = 0; i < 16; i++)
			{
				list.AddRange(aMacAddress);
			}

			return list.ToArray();
		}
		#endregion
	}
}
