namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// A message to the support service: who sends it and what it says.
    /// </summary>
    public class EmailInfo
    {
        public string CompanyName { get; set; }

        public string Email { get; set; }

        public string Name { get; set; }

        public string Message { get; set; }
    }
}
