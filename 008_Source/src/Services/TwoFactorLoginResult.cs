namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The answer to a second-factor prompt: the code typed and whether to trust this device, or canceled.
    /// </summary>
    public class TwoFactorLoginResult
    {
        public bool Canceled { get; set; }

        public string Key { get; set; }

        public bool TrustThisDevice { get; set; }
    }
}
