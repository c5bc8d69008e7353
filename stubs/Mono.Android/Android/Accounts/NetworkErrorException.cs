// Stands in for the Android host's Android.Accounts.NetworkErrorException: a network failure reported to the caller.
namespace Android.Accounts
{
    public class NetworkErrorException : System.Exception
    {
        public NetworkErrorException()
        {
        }

        public NetworkErrorException(string message)
            : base(message)
        {
        }
    }
}
