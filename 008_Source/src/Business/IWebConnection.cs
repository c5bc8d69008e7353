namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A web entry's sign-in form: the ids of its controls (desktop and mobile pages) and the credentials to fill in.
    /// </summary>
    public interface IWebConnection
    {
        string DomainControlId { get; }

        string FormId { get; }

        string MobileDomainControlId { get; }

        string MobileFormId { get; }

        string MobilePasswordControlId { get; }

        string MobileSubmitControlId { get; }

        string MobileUserNameControlId { get; }

        string PasswordControlId { get; }

        string SubmitControlId { get; }

        string UserNameControlId { get; }

        string WebBrowserDomain { get; }

        string WebBrowserPassword { get; }

        string WebBrowserUserName { get; }
    }
}
