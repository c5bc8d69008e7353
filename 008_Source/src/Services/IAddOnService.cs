using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IAddOnService : IService
    {
        IRemoteDesktopManagerProxy Proxy { get; }

        string AddOnName(string addOnID);

        string Decrypt(string encryptedValue, string addOnID);

        string Encrypt(string value, string addOnID);
    }
}
