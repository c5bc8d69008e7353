using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Start;
using Xunit;

namespace RemoteDesktopManager.Tests
{
    // The language, translations and formats of the app as Start starts it.
    public class LocalizationTests
    {
        private static void Start()
        {
            CoreServices.Initialize();
            Assert.Equal(0, Program.Run(new StringReader(string.Empty), TextWriter.Null));
            CoreServices.Initialize();
        }

        [Fact]
        public void PicksALanguageTranslatesKeysAndFallsBack()
        {
            Start();
            CultureInfo culture = Thread.CurrentThread.CurrentCulture, uiCulture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                OptionManager.Options.CurrentLanguage = "de";
                OptionManager.SaveOptions();
                OptionManager.LoadOptions();
                Assert.Equal("de-DE", CultureInfo.CurrentUICulture.Name);

                var localization = ServiceContainer.Resolve<ILocalizationService>();
                Assert.Equal("Yes", localization.GetYesNo(true));
                Assert.Equal("Unknown", localization.CreatedByUnknown);
                Assert.Equal("Unknown", localization.Source.GetTranslation("FrmAbout.lblUnknown"));
                Assert.Equal("noSuchKey", localization.Source.GetTranslation("noSuchKey"));
                Assert.Equal("Agent", localization.GetEnumText(ApplicationType.Agent));
                Assert.Equal("Save_as", localization.Source.GetTranslation("iOSPositive Save__DoubleUnderscore__as"));
                Assert.Equal("1,50 KB", Kernel.FormatService.FormatFileSize(1536));
            }
            finally
            {
                OptionManager.Options.CurrentLanguage = "en-US";
                OptionManager.SaveOptions();
                Thread.CurrentThread.CurrentCulture = culture;
                Thread.CurrentThread.CurrentUICulture = uiCulture;
            }
        }

        [Theory]
        [InlineData("vi", "vi-VN")]
        [InlineData("zh", "zh-CN")]
        [InlineData("fr", "fr-FR")]
        [InlineData("", "en")]
        [InlineData("no-such-language", "en")]
        public void LanguagesNameTheirCulture(string language, string culture)
        {
            Start();
            Assert.Equal(culture, ServiceContainer.Resolve<ILocalizationService>().CreateCultureInfo(language).Name);
        }

        [Fact]
        public void FormatsSizesDurationsAndRemainingTime()
        {
            Start();
            IFormatService format = Kernel.FormatService;
            Assert.Equal("0 Byte", format.FormatFileSize(0));
            Assert.Equal("512 Bytes", format.FormatFileSize(512));
            Assert.Equal("1 day 2 hours 1 min", format.FormatTimeSpan(new TimeSpan(1, 2, 1, 0)));
            Assert.Equal("1 min 30 secs", format.GetDurationText(new DateTime(2026, 1, 1), new DateTime(2026, 1, 1, 0, 1, 30)));
            Assert.Equal(string.Empty, format.GetDurationText(null, DateTime.Now));
            Assert.Equal("Overdue", format.GetRemaining(DateTime.Now.AddDays(-1)));
            Assert.Equal("3 days remaining", format.GetRemaining(DateTime.Now.AddDays(3)));
        }
    }
}
