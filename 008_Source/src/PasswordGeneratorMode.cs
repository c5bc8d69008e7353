namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// How a password template builds its passwords.
    /// </summary>
    public enum PasswordGeneratorMode
    {
        Basic,
        BasicExclude,
        Advanced,
        Pattern
    }
}
