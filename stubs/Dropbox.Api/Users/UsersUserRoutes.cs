// Stands in for the Dropbox.Api SDK's user routes: the account of the access token (every token names the one
// account of the local store).
using System.Threading.Tasks;

namespace Dropbox.Api.Users.Routes
{
    public class UsersUserRoutes
    {
        public Task<FullAccount> GetCurrentAccountAsync()
        {
            return Task.FromResult(new FullAccount());
        }
    }
}
