using System.Drawing;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Services;
using Xunit;

namespace RemoteDesktopManager.Tests
{
    public class PasswordTests
    {
        public PasswordTests()
        {
            CoreServices.Initialize();
        }

        [Fact]
        public void StrengthOfAWeakAndAStrongScore()
        {
            var service = ServiceContainer.Resolve<IPasswordStrengthService>();

            Assert.Equal("Very weak", service.GetQualityText(0));
            Assert.Equal(Color.Red, service.GetQualityColor(0));
            Assert.Equal("Very strong", service.GetQualityText(service.GetQuality(4)));
            Assert.Equal(Color.Green, service.GetQualityColor(service.GetQuality(4)));
        }

        [Theory]
        [InlineData(-3, "Very weak")]
        [InlineData(2, "Medium")]
        [InlineData(9, "Very strong")]
        public void StrengthScoresOutsideTheScaleAreClamped(int score, string text)
        {
            Assert.Equal(text, ServiceContainer.Resolve<IPasswordStrengthService>().GetQualityText(score));
        }
    }
}
