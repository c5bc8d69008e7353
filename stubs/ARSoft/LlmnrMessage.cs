// Stands in for ARSoft.Tools.Net's LLMNR answer message: the records it answered with.
using System.Collections.Generic;

namespace ARSoft.Tools.Net.Dns
{
    public class LlmnrMessage
    {
        public List<DnsRecordBase> AnswerRecords { get; } = new List<DnsRecordBase>();
    }
}
