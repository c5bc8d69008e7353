namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// Who reports an error to the support service.
    /// </summary>
    public class SentErrorInfo
    {
        public string CompanyName { get; set; }

        public string Email { get; set; }

        public string Details { get; set; }
    }
}
