namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class UserSaveModel
    {
        public UserEntity[] UserEntity { get; set; }
        public SaveUserElement SavedElement { get; set; }
    }
}
