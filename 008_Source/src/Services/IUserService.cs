using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IUserService : IService
    {
        System.Data.DataTable CreateUserInfoDataTable();

        System.Boolean DeleteUser(Daldevel.RemoteDesktopManager.Business.Entities.UserEntity user);

        Daldevel.RemoteDesktopManager.Business.Entities.UserEntity[] GetAllUsers(System.Boolean useCache = true);

        System.String GetUserNameByUserInfoID(System.Guid userInfoID);

        System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<System.String, System.Guid>> GetUserNamesForComboBox();

        SaveDataRowResult SaveUser(Daldevel.RemoteDesktopManager.Business.Entities.UserEntity user, System.Boolean editMode, System.String password, Daldevel.RemoteDesktopManager.Business.DataSources.SecuritySubDataSource.SaveUserInfoCustomData customData, System.Guid[] userGroupInfos, SaveUserElement saveElement);

        System.Boolean UserInfoDuplicateExists(System.String name, System.String existingID, ISecurityManager manager);
    }
}
