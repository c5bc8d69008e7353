using System;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The repositories of the current data source, as the business layer asks for them.
    /// </summary>
    public interface IRepositoryService
    {
        Guid GlobalRepositoryID { get; }

        Business.Entities.RepositoryEntity[] GetAllRepositories();

        SaveDataRowResult SaveRepository(Business.Entities.RepositoryEntity repository);
    }
}
