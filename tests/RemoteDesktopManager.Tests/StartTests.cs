using System;
using System.Globalization;
using System.IO;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Start;
using Xunit;

namespace RemoteDesktopManager.Tests
{
    // The start as Start.exe does it, and the trial state it keeps between starts.
    public class StartTests
    {
        private static string Start()
        {
            var output = new StringWriter();
            Assert.Equal(0, Program.Run(new StringReader(string.Empty), output));
            return output.ToString();
        }

        // Opens an entry as from the console start, with the default options (the availability check on), and returns
        // what the console wrote; the input answers the host's questions and is typed into a terminal. The credential
        // entry it is linked to, if any, is in the data source.
        internal static string Open(Connection entry, string input, Connection credentials = null)
        {
            var output = new StringWriter();
            OpenTests.UseXmlDataSource(new StringReader(input), output);
            if (credentials != null)
            {
                ConnectionManager.AddConnection(ConnectionManager.DataSource, credentials);
            }

            OptionManager.Options.CheckForServerAvailability = true;
            ConnectionManager.OpenConnection(entry, OpenConnectionMode.Default);
            return output.ToString();
        }

        private static void StoreTrialStart(DateTime? start)
        {
            CoreServices.Initialize();
            File.Delete(RegistrationManager.StateFile);
            if (start.HasValue)
            {
                File.WriteAllLines(RegistrationManager.StateFile, new[] { start.Value.ToString("o", CultureInfo.InvariantCulture), "False" });
            }
            RegistrationManager.Reset();
        }

        [Fact]
        public void StartsAndShutsDownAndTheSecondStartFindsTheTrialTheFirstBegan()
        {
            StoreTrialStart(null);
            string first = Start();
            Assert.Contains("Remote Desktop Manager 5.0 started", first);
            Assert.Contains("30 day(s) left", first);
            Assert.Contains("Entry types: 87", first);
            Assert.Contains("Remote Desktop Manager shut down", first);
            Assert.False(Daldevel.RemoteDesktopManager.Services.Application.HasClient);
            Assert.True(File.Exists(RegistrationManager.StateFile));

            DateTime began = RegistrationManager.TrialStartDate;
            RegistrationManager.Reset();
            string second = Start();
            Assert.Equal(began, RegistrationManager.TrialStartDate);
            Assert.Contains(began.ToString("yyyy-MM-dd HH:mm:ss"), second);
        }

        [Fact]
        public void AShutdownHandlerThatRefusesKeepsTheClientRunning()
        {
            StoreTrialStart(null);
            Daldevel.RemoteDesktopManager.Services.Application.ShutdownRequestHandler refuse = () => false;
            Daldevel.RemoteDesktopManager.Services.Application.ShutdownRequested += refuse;
            try
            {
                Start();
                Assert.True(Daldevel.RemoteDesktopManager.Services.Application.HasClient);
                Assert.Equal("Remote Desktop Manager", Kernel.ApplicationService.ApplicationName);
            }
            finally
            {
                Daldevel.RemoteDesktopManager.Services.Application.ShutdownRequested -= refuse;
            }

            Daldevel.RemoteDesktopManager.Services.Application.Shutdown();
            Assert.False(Daldevel.RemoteDesktopManager.Services.Application.HasClient);
        }

        [Theory]
        [InlineData(0, 30, false)]
        [InlineData(-12, 18, false)]
        [InlineData(-30, 0, true)]
        [InlineData(-400, 0, true)]
        public void TrialDaysLeftAndExpiryFollowTheStoredStartDate(int startDays, int daysLeft, bool expired)
        {
            StoreTrialStart(DateTime.Now.AddDays(startDays).AddMinutes(-1));
            Start();
            Assert.Equal(daysLeft, Kernel.RegistrationService.TrialRemainingDays);
            Assert.Equal(expired, Kernel.RegistrationService.IsTrialExpired);
            Assert.Equal(expired ? RegistrationError.InvalidLicense : RegistrationError.LicenseOK, Kernel.RegistrationService.CheckRegistration());
            Assert.False(Kernel.RegistrationService.IsEnterpriseEdition);
        }

        [Theory]
        [InlineData("")]
        [InlineData("XXXXX-XXXXX-XXXXX-XXXXX-XXXXX")]
        [InlineData("RDM-ENTERPRISE-0000-0000")]
        public void NoSerialIsValid(string serial)
        {
            StoreTrialStart(DateTime.Now.AddDays(-40));
            Start();
            Assert.False(Kernel.RegistrationService.IsValidLicense(serial));
            Assert.Null(Kernel.RegistrationService.GetExpirationDateFromSerial(serial));
            Assert.False(Kernel.RegistrationService.ValidateEnterprise());
            Assert.True(Kernel.RegistrationService.IsTrialExpired);
        }
    }
}
