namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The sign-in form of a web entry: the ids of its controls and the credentials to fill in.
    /// </summary>
    public class WebConnection : IWebConnection
    {
        public string DomainControlId { get; set; }

        public string FormId { get; set; }

        public string MobileDomainControlId { get; set; }

        public string MobileFormId { get; set; }

        public string MobilePasswordControlId { get; set; }

        public string MobileSubmitControlId { get; set; }

        public string MobileUserNameControlId { get; set; }

        public string PasswordControlId { get; set; }

        public string SubmitControlId { get; set; }

        public string UserNameControlId { get; set; }

        public string WebBrowserDomain { get; set; }

        public string WebBrowserPassword { get; set; }

        public string WebBrowserUserName { get; set; }
    }
}
