// Stands in for the Dropbox.Api SDK's DropboxClient: the Dropbox service is outside this machine, so the account's
// files are kept under a local folder (DropboxStore.Root).
using System;
using Dropbox.Api.Files.Routes;
using Dropbox.Api.Users.Routes;

namespace Dropbox.Api
{
    public class DropboxClient
    {
        public DropboxClient(string oauth2AccessToken)
        {
            if (string.IsNullOrEmpty(oauth2AccessToken))
            {
                throw new ArgumentException("An access token is required.", nameof(oauth2AccessToken));
            }

            Users = new UsersUserRoutes();
            Files = new FilesUserRoutes();
        }

        public UsersUserRoutes Users { get; }

        public FilesUserRoutes Files { get; }
    }
}
