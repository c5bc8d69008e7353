// Stands in for Itenso.Rtf's RtfException: malformed RTF.
using System;

namespace Itenso.Rtf
{
    public class RtfException : Exception
    {
        public RtfException(string message)
            : base(message)
        {
        }
    }
}
