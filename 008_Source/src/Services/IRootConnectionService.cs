namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IRootConnectionService : IService
    {
        bool CanAddInRoot { get; }
        bool CanEditRoot { get; }
        bool HasCredentialRoot { get; }
        bool HasRootConnection { get; }
        Business.Connection RootConnection { get; set; }
        void Clear();
        void Save(Business.Connection connection);
    }
}
