// Stands in for ARSoft.Tools.Net's A record: an IPv4 address for a name.
using System.Net;

namespace ARSoft.Tools.Net.Dns
{
    public class ARecord : DnsRecordBase
    {
        public ARecord(IPAddress address)
        {
            Address = address;
        }

        public IPAddress Address { get; }
    }
}
