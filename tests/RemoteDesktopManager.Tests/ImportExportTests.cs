using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Services;
using Xunit;

namespace RemoteDesktopManager.Tests
{
    // Import and export of entries, HTML export and its report style sheet, RTF descriptions.
    [Collection("ConnectionManager")]
    public class ImportExportTests
    {
        public ImportExportTests()
        {
            CoreServices.Initialize();
            ServiceContainer.Register(typeof(IRtfHelperService), new RtfHelperService());
            ServiceContainer.Register(typeof(IReportService), new ReportService());
        }

        [Fact]
        public void RtfDescriptionBecomesTextAndHtml()
        {
            const string rtf = @"{\rtf1\ansi{\fonttbl{\f0 Arial;}}\pard Hello \b World\b0\par Caf\'e9 \i 5 \u8364?\i0  <x>\par}";

            Assert.Equal("Hello World\r\nCafé 5 € <x>\r\n", Kernel.RtfHelperService.ToText(rtf));
            Assert.Equal("Hello <strong>World</strong><br/>Caf&#233; <em>5 &#8364;</em> &lt;x&gt;<br/>", Kernel.RtfHelperService.ToHtml(rtf));
        }

        [Theory]
        [InlineData(@"plain text")]
        [InlineData(@"{\rtf1 unclosed")]
        public void TextThatIsNotRtfIsKeptAsTextAndGivesNoHtml(string value)
        {
            Assert.Equal(value, Kernel.RtfHelperService.ToText(value));
            Assert.Equal(string.Empty, Kernel.RtfHelperService.ToHtml(value));
        }
    }
}
