namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class PasswordQualityEstimator
    {
        /// <summary>
        /// The strength of a password, from 0 (very weak) to 4 (very strong).
        /// </summary>
        public int Score { get; set; }
    }
}
