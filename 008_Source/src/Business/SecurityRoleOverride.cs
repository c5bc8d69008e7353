namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// How an entry's own security overrides the roles inherited from its parents.
    /// </summary>
    public enum SecurityRoleOverride
    {
        Default,
        Get,
        Deny
    }
}
