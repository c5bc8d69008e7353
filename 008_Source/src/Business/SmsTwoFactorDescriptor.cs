namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The text-message second factor: the user's phone and key while it is being configured.
    /// </summary>
    public static class SmsTwoFactorDescriptor
    {
        public static TwoFactorInfo TwoFactorUserinfo { get; set; }
    }
}
