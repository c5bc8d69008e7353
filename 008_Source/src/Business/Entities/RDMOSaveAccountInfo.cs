namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// The changes to the online account.
    /// </summary>
    public class RDMOSaveAccountInfo
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string CompanyName { get; set; }
    }
}
