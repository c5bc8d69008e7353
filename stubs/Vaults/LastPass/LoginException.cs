// Stands in for the LastPass client library's LoginException: why a sign-in was refused.
using System;

namespace LastPassManagement
{
    public class LoginException : Exception
    {
        public enum FailureReason
        {
            InvalidUserName,
            InvalidPassword,
            InvalidGoogleAuthenticatorCode,
            InvalidYubikeyCode,
            OutOfBandAuthenticationRequired,
            OutOfBandAuthenticationFailed,
            OtherError,
            UnknownError,
            MobileRestricted,
            UnknownResponseSchema,
            InvalidResponse,
            WebException
        }

        public LoginException(FailureReason reason, string message)
            : base(message)
        {
            Reason = reason;
        }

        public FailureReason Reason { get; }
    }
}
