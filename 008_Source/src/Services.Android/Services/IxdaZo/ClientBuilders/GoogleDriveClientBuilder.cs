/*
 * Creates a GoogleDriveClient from a stored GoogleDriveConnection, copying only its refresh token
 * into the client; each call returns a new client.
 */
using IxdaZo;
using Daldevel.RemoteDesktopManager.Business;

namespace Services.Android.IxdaZo.ClientBuilders
{
    public class GoogleDriveClientBuilder
    {
        private readonly GoogleDriveConnection connection;

        public GoogleDriveClientBuilder(GoogleDriveConnection connection)
        {
            this.connection = connection;
        }

        public GoogleDriveClient GoogleDriveConnection()
        {
            return new GoogleDriveClient { Auth_RefreshToken = connection.RefreshToken };
        }
    }
}
