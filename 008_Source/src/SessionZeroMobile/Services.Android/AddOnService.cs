/*
 * Exposes the add-on operations through IAddOnService by forwarding every call, including the
 * Proxy lookup, to the static AddOnManager. The class keeps no state of its own, so names,
 * encryption results and the proxy all come from that manager.
 */
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class AddOnService : IAddOnService
    {
        public IRemoteDesktopManagerProxy Proxy => AddOnManager.Proxy;

        public string ServiceName => nameof(AddOnService);

        public string AddOnName(string addOnID)
        {
            return AddOnManager.AddOnName(addOnID);
        }

        public string Decrypt(string encryptedValue, string addOnID)
        {
            return AddOnManager.Decrypt(encryptedValue, addOnID);
        }

        public string Encrypt(string value, string addOnID)
        {
            return AddOnManager.Encrypt(value, addOnID);
        }
    }
}
