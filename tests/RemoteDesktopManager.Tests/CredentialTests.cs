using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Xunit;

namespace RemoteDesktopManager.Tests
{
    public class CredentialTests
    {
        [Theory]
        [InlineData(TwoFactorAuthenticationType.None, false, true)]
        [InlineData(TwoFactorAuthenticationType.Yubikey, false, true)]
        [InlineData(TwoFactorAuthenticationType.GoogleAuthenticator, true, true)]
        [InlineData(TwoFactorAuthenticationType.Sms, true, false)]
        public void TwoFactorCompatibleWithDataSource(TwoFactorAuthenticationType type, bool configured, bool expected)
        {
            var info = new TwoFactorInfo { AuthenticationType = type, IsConfigured = configured };

            Assert.Equal(expected, TwoFactorManager.IsCompatibleWithDataSource(info, null));
            Assert.False(TwoFactorManager.IsCompatibleWithDataSource(null, null));
            Assert.Same(TwoFactorManager.YubikeyDescriptor, TwoFactorManager.FindDescriptor("Yubikey"));
        }
    }
}
