namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IThreadService : IService
    {
        void Execute(System.Action action);

        void Invoke(System.Action action, System.Boolean force = false);
    }
}
