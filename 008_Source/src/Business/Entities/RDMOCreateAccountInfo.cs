namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// A new online account.
    /// </summary>
    public class RDMOCreateAccountInfo
    {
        public string Email { get; set; }

        public string Password { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string CompanyName { get; set; }

        public string CompanySize { get; set; }

        public string Market { get; set; }

        public string Address { get; set; }

        public string CountryCode { get; set; }

        public string CountryName { get; set; }

        public bool Newsletter { get; set; }
    }
}
