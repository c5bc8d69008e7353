namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IPasswordTemplateService : IService
    {
        bool HasAccess { get; }

        bool HasLocalAccess { get; }

        bool HasSharedAccess { get; }
    }
}
