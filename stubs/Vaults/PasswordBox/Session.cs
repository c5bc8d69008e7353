// Stands in for the PasswordBox client library's Session, which the caller keeps per user.
namespace Daldevel.PasswordBoxManagement
{
    public class Session
    {
    }
}
