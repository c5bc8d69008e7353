// Stands in for the Dropbox.Api SDK's ApiException<TError>: a route's error answer.
using System;

namespace Dropbox.Api
{
    public class ApiException<TError> : Exception
    {
        public ApiException(string message)
            : base(message)
        {
        }
    }
}
