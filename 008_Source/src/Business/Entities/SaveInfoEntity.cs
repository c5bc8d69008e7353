namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class SaveInfoEntity : BaseResultEntity
    {
        public SaveInfoEntity()
        {
        }

        public SaveInfoEntity(SaveResult result)
        {
            Result = result;
        }

        public bool Exists { get; set; }
    }
}
