namespace Daldevel.RemoteDesktopManager.Business.Info
{
    /// <summary>
    /// A user's security keys as stored with the user (SecurityKeyXml): the two-factor settings.
    /// </summary>
    public class SecurityKeyInfo
    {
        public TwoFactorInfo TwoFactorInfo { get; set; }

        public string UserInfoID { get; set; }

        public string ToXml()
        {
            return Managers.SerializationManager.SaveObjectToString(this);
        }
    }
}
