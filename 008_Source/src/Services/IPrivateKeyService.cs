using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IPrivateKeyService : IService
    {
        void ApplyPrivateKey(Connection connection);
    }
}
