// Stands in for Itenso.Rtf's IRtfGroup: a braced RTF group and the elements in it, in order.
using System.Collections.Generic;

namespace Itenso.Rtf
{
    public interface IRtfGroup : IRtfElement
    {
        IList<IRtfElement> Contents { get; }
    }
}
