// Stands in for the Dropbox.Api SDK's FullAccount: the account that an access token belongs to.
namespace Dropbox.Api.Users
{
    public class FullAccount
    {
    }
}
