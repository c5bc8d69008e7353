using System;
using Daldevel.RemoteDesktopManager.Managers;
using Xunit;

namespace RemoteDesktopManager.Tests
{
    public class OptionTests
    {
        public OptionTests()
        {
            CoreServices.Initialize();
        }

        [Fact]
        public void AdvancedEncryptionRoundTripsWithPasswordAndRefusesAnother()
        {
            var cipher = AdvancedEncryptionManager.AdvancedEncrypt("secret entry", "p@ss");

            Assert.NotEqual("secret entry", cipher);
            Assert.Equal("secret entry", AdvancedEncryptionManager.AdvancedDecrypt(cipher, "p@ss"));
            Assert.NotEqual("secret entry", Safe(() => AdvancedEncryptionManager.AdvancedDecrypt(cipher, "other")));
        }

        [Fact]
        public void LocalEncryptionWithPasswordRoundTrips()
        {
            var cipher = AdvancedEncryptionManager.LocalEncryptWithPassword("data source key", "master");

            Assert.Equal("data source key", AdvancedEncryptionManager.LocalDecryptWithPassword(cipher, "master"));
            Assert.NotEqual("data source key", Safe(() => AdvancedEncryptionManager.LocalDecryptWithPassword(cipher, "wrong")));
        }

        [Theory]
        [InlineData("Str0ng!pass", true)]
        [InlineData("str0ng!pass", false)]
        [InlineData(null, false)]
        public void HashedPasswordVerifiesOnlyTheSamePassword(string attempt, bool expected)
        {
            var hash = AdvancedEncryptionManager.HashPassword("Str0ng!pass");

            Assert.Equal(expected, AdvancedEncryptionManager.VerifyHashedPassword(hash, attempt));
        }

        private static string Safe(Func<string> decrypt)
        {
            try
            {
                return decrypt();
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
