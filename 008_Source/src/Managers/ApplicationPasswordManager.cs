namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The application's lock: whether it is locked, why, and the authenticator key that unlocks it.
    /// </summary>
    public static class ApplicationPasswordManager
    {
        public static bool IsLocked { get; private set; }

        public static string LockReason { get; private set; }

        public static string GoogleAuthenticatorKey { get; set; }

        public static void Lock(string reason)
        {
            LockReason = reason;
            IsLocked = true;
        }
    }
}
