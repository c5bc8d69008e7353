using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Describes one second-factor method: its type and name.
    /// </summary>
    public abstract class BaseTwoFactorDescriptor
    {
        public abstract TwoFactorAuthenticationType AuthenticationType { get; }

        public abstract string Name { get; }

        public virtual bool ValidateDataSourceMode(TwoFactorInfo twoFactorInfo, BaseConnectionDataSource connectionDataSource)
        {
            return twoFactorInfo != null && twoFactorInfo.AuthenticationType == AuthenticationType;
        }

        /// <summary>
        /// Checks the second factor that unlocks the application; a factor the application does not use passes.
        /// </summary>
        public virtual bool ValidateApplicationMode()
        {
            return true;
        }
    }
}
