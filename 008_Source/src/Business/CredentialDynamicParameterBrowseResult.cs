namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The value and description picked when browsing a credential's dynamic value.
    /// </summary>
    public class CredentialDynamicParameterBrowseResult
    {
        public string Value { get; set; }

        public string Description { get; set; }
    }
}
