namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// When a password complexity rule is applied to an entry.
    /// </summary>
    public enum PasswordComplexityUsage
    {
        Default,
        None,
        CheckBeforeSave,
        CheckBeforeConnection,
        Inherited
    }
}
