/*
 * Gives access to repository management by forwarding every member to
 * RemoteDesktopManager.Managers.RepositoryManager and returning its result unchanged; no state is
 * kept here. The ID properties come in two forms: Guid for GlobalRepositoryID and
 * NoneRepositoryID, and string for DefaultRepositoryIDString and RepositoryID. Callers comparing
 * the two forms must convert one side. Changes go through DeleteRepository and SaveRepository,
 * whose bool and SaveDataRowResult are returned as given.
 */
using System;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class RepositoryService : IRepositoryService
    {
        public string DefaultRepositoryIDString
        {
            get
            {
                return RemoteDesktopManager.Managers.RepositoryManager.DefaultRepositoryIDString;
            }
        }

        public Guid GlobalRepositoryID
        {
            get
            {
                return RemoteDesktopManager.Managers.RepositoryManager.GlobalRepositoryID;
            }
        }

        public bool IsSupported
        {
            get
            {
                return RemoteDesktopManager.Managers.RepositoryManager.IsSupported;
            }
        }

        public Guid NoneRepositoryID
        {
            get
            {
                return RemoteDesktopManager.Managers.RepositoryManager.NoneRepositoryID;
            }
        }

        public string RepositoryID
        {
            get
            {
                return RemoteDesktopManager.Managers.RepositoryManager.RepositoryID;
            }
        }

        public string ServiceName
        {
            get
            {
                return "RepositoryService";
            }
        }

        /// <summary>
        /// newRepositoryID is nullable and may be passed as null; what the manager does in either
        /// case is not decided in this class.
        /// </summary>
        public bool DeleteRepository(Guid repositoryID, Guid? newRepositoryID)
        {
            return RemoteDesktopManager.Managers.RepositoryManager.DeleteRepository(repositoryID, newRepositoryID);
        }

        public Business.Entities.RepositoryEntity[] GetAllRepositories()
        {
            return RemoteDesktopManager.Managers.RepositoryManager.GetAllRepositories();
        }

        public bool IsRepositoryEmpty(Guid repositoryID)
        {
            return RemoteDesktopManager.Managers.RepositoryManager.IsRepositoryEmpty(repositoryID);
        }

        /// <summary>
        /// The caller supplies the ISecurityManager used for the name check; this service does not
        /// pick one.
        /// </summary>
        public bool RepositoryNameExists(string name, string repositoryId, RemoteDesktopManager.Managers.ISecurityManager manager)
        {
            return RemoteDesktopManager.Managers.RepositoryManager.RepositoryNameExists(name, repositoryId, manager);
        }

        public SaveDataRowResult SaveRepository(Business.Entities.RepositoryEntity repository)
        {
            return RemoteDesktopManager.Managers.RepositoryManager.SaveRepository(repository);
        }
    }
}
