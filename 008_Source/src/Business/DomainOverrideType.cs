namespace Daldevel.RemoteDesktopManager.Business
{
    public enum DomainOverrideType
    {
        None,
        ConnectionDomainGroup,
        ConnectionUserName,
        WindowsHostDomain
    }
}
