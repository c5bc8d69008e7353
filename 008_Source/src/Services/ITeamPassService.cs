namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ITeamPassService : IService
    {
        System.String[,] GetItem(System.String host, System.String apikey, System.String id);
    }
}
