namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>The second-factor state the team server gives with a log-in answer.</summary>
    public class TwoFactorEntity
    {
        public DuoDevice[] DuoDevices { get; set; }

        public string Email { get; set; }

        public string Phone { get; set; }

        public string SecretKey { get; set; }

        public TwoFactorAuthenticationType TwoFactorAuthenticationType { get; set; }

        public string UserName { get; set; }
    }
}
