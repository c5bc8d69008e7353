using System.Security;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IOptionService : IService
    {
        SecureString ApplicationPassword { get; }

        string EncryptionInfo { get; set; }

        IOption Options { get; }

        void LoadOptions();

        void SaveOptions();
    }
}
