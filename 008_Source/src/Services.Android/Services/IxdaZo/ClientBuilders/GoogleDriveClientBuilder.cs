using IxdaZo;
using Daldevel.RemoteDesktopManager.Business;

namespace Services.Android.IxdaZo.ClientBuilders
{
    public class GoogleDriveClientBuilder
    {
        public GoogleDriveClientBuilder(GoogleDriveConnection connection)
        {
        }

        public GoogleDriveClient GoogleDriveConnection()
        {
            return null;
        }
    }
}
