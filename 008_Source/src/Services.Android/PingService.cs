/*
 * Resolves host names to IP address text and forwards local-IP and wake-up requests to
 * PingManager.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using ARSoft.Tools.Net.Dns;
using Android.Util;
using Android.Content;
using Android.Runtime;
using Daldevel.RemoteDesktopManager.Managers;

using System.Runtime.CompilerServices;

namespace Daldevel.RemoteDesktopManager.Services
{
	public class PingService : IPingService
	{
		public PingService()
		{
		}

		public string LocalIP => PingManager.LocalIP;

		public string ServiceName => nameof(PingService);

		public string ResolveHostIP(string hostname)
		{
			// Uses a fixed limit of 3000 ms.
			return ResolveHostIPWithTimeout(hostname, 3000);
		}

		public string ResolveHostIPWithTimeout(string host, int msTimeout)
		{
			// Resolution runs on a thread-pool task, so the caller waits at most msTimeout. On
			// timeout the original host is returned and the task is left running, and a null
			// result also falls back to the host.
			var resolveTask = Task.Run(() => ResolveHostname(host) ?? host);
			resolveTask.Wait(msTimeout);
			if (!resolveTask.IsCompleted)
			{
				return host;
			}
			return resolveTask.Result ?? host;
		}

		public string ResolveHostname(string hostname)
		{
            
			// The comparison is case-insensitive and returns the input as given, so "LocalHost"
			// comes back as "LocalHost". A null hostname throws at ToLowerInvariant.
			if (hostname.ToLowerInvariant() == "localhost") 
				return hostname;
            

			try
			{
				// An IP literal needs no lookup and is returned in IPAddress's own text form.
				if (IPAddress.TryParse(hostname, out var ip))
					return ip.ToString();
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
				Console.WriteLine(ex.StackTrace);
				Log.Error(nameof(GetType), ex.Message);
				Log.Error(nameof(GetType), ex.StackTrace);
				return null;
			}

			// Try 1st with native method
			IPHostEntry dnsEntry = null;
			try
			{
				dnsEntry = Dns.GetHostEntry(hostname);
			}
			catch (Exception ex)
			{
                Console.WriteLine(ex.Message);
            }

			if (dnsEntry != null)
			{
				// Only the first address is used, which may be IPv6 if the system lists one first.
				if (dnsEntry.AddressList.Length > 0)
					return dnsEntry.AddressList[0].ToString();
			}

			// Try 2nd with LLMNR
			var resp = new ARSoft.Tools.Net.Dns.LlmnrClient().Resolve(hostname);
			// This lookup has no try/catch, so an LLMNR failure propagates to the caller, or
			// faults the task in ResolveHostIPWithTimeout.
			var array = resp.ToArray();

			if (array.Length < 1)
				return null;

			if (array[0].AnswerRecords.Count < 1)
				return null;

			// Only an IPv4 A record in the first answer counts. Any other record type gives null,
			// which the timeout wrapper turns back into the original host.
			var record = array[0].AnswerRecords[0] as ARecord;
			if (record == null)
				return null;

			return record.Address.ToString();
		}

		public bool WakeUp(Business.Connection connection)
		{
			return PingManager.WakeUp(connection);
		}
	}
}
