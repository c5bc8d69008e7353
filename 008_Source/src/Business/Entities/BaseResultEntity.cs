namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// The result part of every server answer.
    /// </summary>
    public class BaseResultEntity
    {
        public SaveResult Result { get; set; }
        public string ErrorMessage { get; set; }
        public string DetailedErrorID { get; set; }
        public string DetailedErrorMessage { get; set; }

        public static explicit operator string(BaseResultEntity result)
        {
            return result?.ErrorMessage;
        }
    }
}
