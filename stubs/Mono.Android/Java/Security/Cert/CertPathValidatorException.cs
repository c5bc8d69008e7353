// Stands in for the Android host (Xamarin.Android's Mono.Android): java.security.cert.CertPathValidatorException.
using System;

namespace Java.Security.Cert
{
    public class CertPathValidatorException : Exception
    {
        public sealed class BasicReason : ICertPathValidatorExceptionReason
        {
            BasicReason()
            {
            }

            public static BasicReason Expired { get; } = new BasicReason();

            public static BasicReason NotYetValid { get; } = new BasicReason();

            public static BasicReason Revoked { get; } = new BasicReason();

            public static BasicReason UndeterminedRevocationStatus { get; } = new BasicReason();

            public static BasicReason Unspecified { get; } = new BasicReason();
        }

        public CertPathValidatorException(string message, ICertPathValidatorExceptionReason reason) : base(message)
        {
            Reason = reason;
        }

        public ICertPathValidatorExceptionReason Reason { get; }
    }
}
