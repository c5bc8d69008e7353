using System;
using System.IO;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Start;
using Xunit;

namespace RemoteDesktopManager.Tests
{
    // The team server's managers and services: the licence the server manager reads from a serial, the two-factor
    // code it mails, the domain service, and the local manager of a server's own database (SQL Server, not run here).
    [Collection("ConnectionManager")]
    public class RDMSManagerTests
    {
        public RDMSManagerTests()
        {
            CoreServices.Initialize();
        }

        [Theory]
        [InlineData("")]
        [InlineData("RDMSP-12345-ABCDE-67890-FGHIJ")]
        [InlineData("RDMS-E-00000-00000-00000-00000")]
        public void NoSerialIsALicence(string serial)
        {
            Assert.Equal(RegistrationError.InvalidLicense, RDMSManager.IsValidSerial(serial));
            Assert.False(RDMSManager.IsDaldevelServer(serial));
            Assert.False(RDMSManager.IsTrial(serial));
            Assert.Null(RDMSManager.GetExpiration(serial));
            Assert.Equal(string.Empty, RDMSManager.GetEditionLabel(serial));
            Assert.Equal(string.Empty, RDMSManager.GetExpirationLabel(serial));
            Assert.Equal(0, RDMSManager.GetMaxUserCount(serial));
        }

        [Fact]
        public void StartRegistersTheServices_TwoFactorCodeMailed_DomainsSplit()
        {
            Assert.Equal(0, Program.Run(new StringReader(string.Empty), TextWriter.Null));
            CoreServices.Initialize();

            var rdms = ServiceContainer.Resolve<IRDMSService>();
            using (var sink = new SmtpSink())
            {
                Assert.True(rdms.SendTwoFactorValidationCode("127.0.0.1", sink.Port, false, null, null, "493817", "admin@example.test", "rdm@example.test"));
                Assert.True(sink.Received.Wait(10000));
                Assert.Equal(new[] { "admin@example.test" }, sink.Recipients);
                Assert.Contains("493817", sink.Received.Result);
                Assert.Contains("From: rdm@example.test", sink.Received.Result);
            }

            // with SSL asked, a mail server that offers no TLS gets no message
            using (var sink = new SmtpSink())
            {
                Assert.Throws<System.Net.Mail.SmtpException>(() => rdms.SendTwoFactorValidationCode("127.0.0.1", sink.Port, true, null, null, "493817", "admin@example.test", null));
            }

            var domains = ServiceContainer.Resolve<IDomainService>();
            string user, domain;
            Assert.True(domains.SplitDomainAndUserName(@"LAB\alice", out user, out domain));
            Assert.Equal(("alice", "LAB"), (user, domain));
            Assert.Equal(@"LAB\bob", domains.EnsureDomain("bob", "LAB"));
            Assert.Equal("bob@corp", domains.EnsureDomain("bob@corp", "LAB"));
        }

        [Fact]
        public void TwoFactorCodeTextedThroughTwilio()
        {
            var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            var url = $"http://127.0.0.1:{((System.Net.IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            using (var twilio = new System.Net.HttpListener())
            {
                twilio.Prefixes.Add(url);
                twilio.Start();
                var request = twilio.GetContextAsync().ContinueWith(t =>
                {
                    var context = t.Result;
                    var form = new StreamReader(context.Request.InputStream).ReadToEnd();
                    var answer = System.Text.Encoding.UTF8.GetBytes("{\"sid\":\"SM1\",\"error_message\":null}");
                    context.Response.OutputStream.Write(answer, 0, answer.Length);
                    context.Response.Close();
                    return context.Request.RawUrl + " " + context.Request.Headers["Authorization"] + " " + Uri.UnescapeDataString(form.Replace('+', ' '));
                });
                Environment.SetEnvironmentVariable("RDM_TWILIO_URL", url);
                try
                {
                    var message = new RDMSService().SendTwoFactorSmsTwilio("AC1", "token", "+15550100", new TwoFactorInfo { AccountName = "+15550101", ValidationCode = "271828" });
                    Assert.Equal("SM1", message.Sid);
                    Assert.Null(message.ErrorMessage);
                }
                finally
                {
                    Environment.SetEnvironmentVariable("RDM_TWILIO_URL", null);
                }

                var sent = request.Result;
                Assert.StartsWith("/2010-04-01/Accounts/AC1/Messages.json Basic " + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("AC1:token")), sent);
                Assert.Contains("To=+15550101", sent);
                Assert.Contains("271828", sent);
            }
        }

        [Fact]
        public void TwoFactorCodeWithoutMailServerOrTwilioAccountFails()
        {
            var rdms = new RDMSService();
            Assert.Throws<System.Net.Mail.SmtpException>(() => rdms.SendTwoFactorValidationCode("127.0.0.1", 1, false, null, null, "1", "a@example.test", null));
            Assert.False(rdms.SendTwoFactorSmsCode("127.0.0.1", 1, null, null, "1", null));
            Assert.NotNull(rdms.SendTwoFactorSmsTwilio(null, "token", "+15550100", new TwoFactorInfo { AccountName = "+15550101" }).ErrorMessage);
        }

        [Theory]
        [InlineData("4.1", true, true, new[] { ServerUserType.ActiveDirectory, ServerUserType.Database })]
        [InlineData("4.1", false, false, new ServerUserType[0])]
        [InlineData("3.5", true, true, new[] { ServerUserType.SqlServer })]
        public void LocalManagerOffersTheServersUserTypes(string version, bool domain, bool database, ServerUserType[] expected)
        {
            var instance = new RDMSServerInstanceBase { Version = version, AuthenticationWithDomain = domain, AuthenticationWithDatabase = database, ConnectionString = "Data Source=127.0.0.1,1;Initial Catalog=dvls;User ID=sa;Password=x;Connect Timeout=2" };
            using (var manager = new RDMSLocalManager(instance))
            {
                Assert.Equal(expected, manager.SupportedServerUserTypes());
            }
        }

        [Fact]
        public void ServerDatabaseUnreachable_TestConnectionNotMatched()
        {
            Assert.Equal(TestDatabaseConnectionCode.EmptyConnection, RDMSManager.TestConnection(string.Empty).Code);
            var result = RDMSManager.TestConnection("Data Source=127.0.0.1,1;Initial Catalog=dvls;User ID=sa;Password=x;Connect Timeout=2");
            Assert.Equal(TestDatabaseConnectionCode.NotMatched, result.Code);
            Assert.False(RDMSManager.CreateDatabase("dvls", "Data Source=127.0.0.1,1;Initial Catalog=dvls;User ID=sa;Password=x;Connect Timeout=2", null));
        }
    }
}
