// Stands in for ARSoft.Tools.Net's LLMNR client (the 3.6.1 package is net6.0 only). An LLMNR query is a multicast to the
// local network; none is sent from here, so every name is answered with no record.
using System.Collections.Generic;

namespace ARSoft.Tools.Net.Dns
{
    public class LlmnrClient
    {
        public IEnumerable<LlmnrMessage> Resolve(string name)
        {
            return new LlmnrMessage[0];
        }
    }
}
