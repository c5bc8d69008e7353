// Stands in for the team server: an HTTP error status a route answers with.
using System;
using System.Net;

namespace TeamServer
{
    public class HttpStatusException : Exception
    {
        public HttpStatusException(HttpStatusCode status, string message)
            : base(message)
        {
            Status = status;
        }

        public HttpStatusCode Status { get; }
    }
}
