namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The check that a resolved password complexity usage asks for.
    /// </summary>
    public enum PasswordComplexityValidation
    {
        None,
        CheckBeforeSave,
        CheckBeforeConnection,
        Inherited
    }
}
