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

        /// <summary>Whether the saved record was there before (an update rather than an insert), where the server says.</summary>
        public bool? Exists { get; set; }

        public static explicit operator string(BaseResultEntity result)
        {
            return result?.ErrorMessage;
        }
    }
}
