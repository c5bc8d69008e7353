namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// The online account.
    /// </summary>
    public class RDMOAccountInfo
    {
        public string Email { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string CompanyName { get; set; }
    }
}
