// Stands in for the LastPass client library's FetchException: the vault could not be read.
using System;

namespace LastPassManagement
{
    public class FetchException : Exception
    {
        public FetchException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
