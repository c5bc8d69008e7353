// Stands in for the Android host's android.accounts.Account (Mono.Android binding).
namespace Android.Accounts
{
    public class Account
    {
    }
}
