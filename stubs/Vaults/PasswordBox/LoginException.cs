// Stands in for the PasswordBox client library's LoginException: why a sign-in was refused.
using System;

namespace Daldevel.PasswordBoxManagement
{
    public class LoginException : Exception
    {
        public enum FailureReason
        {
            LoginError_VaultNotFoundOrAccessDenied,
            ErrorReadingResponse,
            ServerError,
            UnknownError
        }

        public LoginException(FailureReason reason, string message)
            : base(message)
        {
            Reason = reason;
        }

        public FailureReason Reason { get; }
    }
}
