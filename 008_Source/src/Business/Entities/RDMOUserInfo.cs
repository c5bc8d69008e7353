namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// The user signed in to the online service.
    /// </summary>
    public class RDMOUserInfo
    {
        public string Email { get; set; }

        public bool IsOwner { get; set; }

        public string ConnectionOverrides { get; set; }

        public UserEntity User { get; set; }
    }
}
