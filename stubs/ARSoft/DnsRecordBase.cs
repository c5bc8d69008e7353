// Stands in for ARSoft.Tools.Net's DNS record base class.
namespace ARSoft.Tools.Net.Dns
{
    public abstract class DnsRecordBase
    {
    }
}
