/*
 * Manages the server side of the add-on: licence serials, SQL Server databases, temporary working
 * folders, the setup download, and two-factor codes sent by email or SMS. Database work runs in a
 * fixed order. TestConnection checks that the server can be reached, CreateDatabase creates and
 * seeds the database, and UpdateDatabase then applies upgrade scripts after TestDatabaseConnection
 * confirms the schema answers. The licence helpers classify a serial by testing it against three
 * product codes, and the edition, expiry, trial and user-count methods all branch on that
 * classification. The email helpers build one MailMessage and pass it to a single SMTP send
 * routine.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Twilio.Model;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using System;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Text;
using Res = Daldevel.RemoteDesktopManager.Properties.UIResources;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Use to manage DVLS file
    /// </summary>
    public static class RDMSManager
    {
        /// <summary>
        /// Name of the backup folder
        /// </summary>    
        public const string BackupFolderName = "Backup";
        /// <summary>
        /// Name of the config folder
        /// </summary>
        public const string ConfigFolderName = "Config";
        /// <summary>
        /// Localation of the current server DLL
        /// </summary>
        public const string CurrentServerDll = @"bin\Daldevel.Server.dll";
        /// <summary>
        /// Name of the database script folder
        /// </summary>
        public const string DBScriptsFolderName = "DBScripts";
        /// <summary>
        /// Name of the install folder
        /// </summary>
        public const string InstallFolderName = "Install";
        /// <summary>
        /// Name of the server folder
        /// </summary>
        public const string ServerFolderName = "Server";
        /// <summary>
        /// Common name of a server certificate
        /// </summary>
        public static readonly string CertificateDN = "CN=DVLServer";
        /// <summary>
        /// Friendly name of a server certificate
        /// </summary>
        public static readonly string CertificateFriendlyName = "DVLServer";
        /// <summary>
        /// Issuer of a server certificate
        /// </summary>
        public static readonly string CertificateIssuer = "Daldevel";
        /// <summary>
        /// Backup file
        /// </summary>
        public static string BackupConfigFileName
        {
            // The file lives inside the Config temp folder, so reading this property also creates
            // Temp\Server\Config when it is missing.
            get { return FileUtils.Combine(TempBackupConfigDirectory, Res.BackupConfigFile); }
        }
        /// <summary>
        /// Temp Backup Configuration directory during backup execution
        /// </summary>
        public static string TempBackupConfigDirectory
        {
            get
            {
                // Every temp-folder getter rebuilds its path from TempServerDirectory and creates
                // the folder on each access, so callers never need to create it first.
                var dir = FileUtils.Combine(TempServerDirectory, ConfigFolderName);
                var e = FileUtils.EnsureDirectoryExists(dir);
                return dir;
            }
        }
        /// <summary>
        /// Temp Backup directory during backup execution
        /// </summary>
        public static string TempBackupDirectory
        {
            get
            {
                var dir = FileUtils.Combine(TempServerDirectory, BackupFolderName);
                var e = FileUtils.EnsureDirectoryExists(dir);
                return dir;
            }
        }
        /// <summary>
        /// Resolves to FileManager.TempDirectory\Server\Install\DBScripts, and creating it also
        /// creates the Install folder through TempInstallationDirectory. UpdateDatabase falls back
        /// to this folder when it is given no script path.
        /// </summary>
        public static string TempDBScriptDirectory
        {
            get
            {
                var dir = FileUtils.Combine(TempInstallationDirectory, DBScriptsFolderName);
                FileUtils.EnsureDirectoryExists(dir);
                return dir;
            }
        }
        /// <summary>
        /// Temprary insalation directory
        /// </summary>
        public static string TempInstallationDirectory
        {
            get
            {
                var dir = FileUtils.Combine(TempServerDirectory, InstallFolderName);
                FileUtils.EnsureDirectoryExists(dir);
                return dir;
            }
        }
        /// <summary>
        /// Temprary DVLS directory
        /// </summary>
        public static string TempServerDirectory
        {
            get
            {
                // Root of the other temp folders. The Backup, Config and Install getters all start
                // from this path, so moving it moves every one of them.
                var dir = FileUtils.Combine(FileManager.TempDirectory, ServerFolderName);
                bool e = FileUtils.EnsureDirectoryExists(dir);
                return dir;
            }
        }
        /// <summary>
        /// Create a database based on a connection string
        /// </summary>
        public static bool CreateDatabase(string name, string connectionString, string dbScriptPath)
        {
            // TestConnection clears the initial catalog, so this only proves that the server
            // accepts a login. The target database does not exist yet.
            if (!TestConnection(connectionString).IsOk)
            {
                return false;
            }
            // For example, from "Data Source=srv;Initial Catalog=Vault" the name "Vault" is kept,
            // and the server-level string "Data Source=srv" is used for the existence check and
            // for creation.
            var builder = new System.Data.SqlClient.SqlConnectionStringBuilder(connectionString);
            var databaseName = builder.InitialCatalog;
            builder.InitialCatalog = string.Empty;

            try
            {
                // An existing database is refused rather than reused, so its contents are never
                // overwritten by the initialization script.
                if (SqlClientUtils.DatabaseExists(databaseName, builder.ToString()))
                {
                    UIService.ShowErrorMessage(MsgResources.DatabaseAlreadyExists);
                    return false;
                }
                // first create database
                SqlClientUtils.CreateDatabase(databaseName, builder.ToString());

                // then initialize its data structure
                var dbsource = new SQLServerConnectionDataSource { SilentUpdate = true, ForceConnectionString = connectionString };
                // The initialization script runs against the full connection string, which means
                // inside the new database rather than at server level.
                string script = dbsource.DBScriptInit;
                script.ExecuteNonQuery(connectionString);

                // After the base structure is created, the upgrade scripts are applied from the
                // temp DBScripts folder with no log callback, because dbScriptPath may be null or
                // empty here. The create call succeeds only when that upgrade also succeeds.
                return UpdateDatabase(name, connectionString, dbScriptPath, null);
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
                UIService.ShowErrorMessage(MsgResources.UnableToCreateDatabaseCrLfCrLf + ex.Message);
                return false;
            }
        }




        private const string DvlsDownloadUrl = @"https://cdn.example/download/RDMS/DVLSSetup.zip";
        private const string SenderEmail = "info@vendor.example";
        /// <summary>
        /// Downloads the setup archive to FileManager.TempDirectory\DVLSSetup.zip and returns that
        /// path whether or not the download succeeded.
        /// </summary>
        public static string DownloadSetup()
        {
            string path = Path.Combine(FileManager.TempDirectory, "DVLSSetup.zip");

            bool success = GetRDMSFileFromWeb(path);

            return path;
        }

        /// <summary>
        /// Null and empty input come back unchanged. Otherwise the UTF-8 bytes are encrypted with
        /// TripleDES and returned as Base64, and any exception from the crypto classes yields null
        /// instead of throwing.
        /// </summary>
        public static string EncryptPassword(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }
            try
            {
                TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
                // MD5 produces a 16-byte hash, which TripleDES accepts as a two-part key derived
                // from the fixed passphrase.
                byte[] key = (new MD5CryptoServiceProvider()).ComputeHash(Encoding.ASCII.GetBytes(EncryptPassCryptoKey()));
                tdes.Key = key;
                tdes.Mode = CipherMode.ECB; // chaging default for CBC i encrypt trice with the same key result in same string...
                byte[] encoded_data = Encoding.UTF8.GetBytes(str);
                return Convert.ToBase64String(tdes.CreateEncryptor().TransformFinalBlock(encoded_data, 0, encoded_data.Length));
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Get the database version of a connection string
        /// </summary>
        public static int GetDatabaseVersion(string connectionString)
        {
            // A database without a readable GlobalInfo table fails TestDatabaseConnection, so 0
            // means an unreachable or uninitialized database as well as an empty connection
            // string.
            if (!TestDatabaseConnection(connectionString).IsOk)
            {
                return 0;
            }
            return new SQLServerConnectionDataSource { SilentUpdate = true, ForceConnectionString = connectionString }.DatabaseVersion;
        }
        /// <summary>
        /// The checks run in a fixed order: RDMSE, then RDMS-E, then RDMSP. A serial matching none
        /// of them gets an empty label.
        /// </summary>
        public static string GetEditionLabel(string serial)
        {
            if (IsSmallBusinessEdition(serial))
                return "DVLS - Essentials Edition";
            if (IsCorporateEdition(serial))
                return "DVLS - Bronze Edition";
            if (IsPlatinumEdition(serial))
                return "DVLS - Platinum Edition";
            return string.Empty;
        }
        /// <summary>
        /// A blacklisted serial has no expiration. For the others, the product code passed to
        /// License.GetExpiration must match the edition the serial belongs to.
        /// </summary>
        public static DateTime? GetExpiration(string serial)
        {
            if (License.IsInBlackList(serial))
            {
                return null;
            }
            else if (IsSmallBusinessEdition(serial))
            {
                return License.GetExpiration(serial, "RDMSE", "");
            }
            else if (IsPlatinumEdition(serial))
            {
                return License.GetExpiration(serial, "RDMSP", "");
            }
            else
            {
                // This branch covers the RDMS-E edition and also any serial that matches none of
                // the three codes.
                return License.GetExpiration(serial, "RDMS-E", "");
            }

        }

        /// <summary>
        /// The result is the blacklist label, then empty text when no expiration can be read, then
        /// the subscription label. Only a dated non-subscription serial gets a long date string.
        /// </summary>
        public static string GetExpirationLabel(string serial)
        {
            if (License.IsInBlackList(serial))
            {
                return Res.lblBlackListedLicense;
            }

            DateTime? expiration = GetExpiration(serial);

            if (expiration == null)
                return string.Empty;

            if (IsSubscription(serial))
            {
                return Res.lblNoExpirationSubscriptionLicense;
            }
            return expiration.Value.ToLongDateString();
        }
        /// <summary>
        /// Get the maxe user count of a serial number
        /// </summary>
        public static int GetMaxUserCount(string serial)
        {
            // Returns 10 users for RDMSE and -1 for RDMS-E and RDMSP. Any serial matching none of
            // the three codes gets 0.
            if (IsSmallBusinessEdition(serial))
            {
                return 10;
            }
            else if (IsCorporateEdition(serial))
            {
                return -1;
            }
            else if (IsPlatinumEdition(serial))
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
        /// <summary>
        /// Proxy settings are applied before the download. Any failure is logged, shown to the user
        /// with the download address, and reported as false instead of being thrown.
        /// </summary>
        public static bool GetRDMSFileFromWeb(string localFile)
        {
            try
            {
                WebClient client = new WebClient();
                ProxyManager.ApplyProxy(client);
                client.DownloadFile(DvlsDownloadUrl, localFile);
            }
            catch (Exception err)
            {
                LogManager.LogSilentError(err);
                UIService.ShowErrorMessage(string.Format(MsgResources.UnableToRetrieveX, DvlsDownloadUrl));
                return false;
            }

            return true;
        }
        public static bool IsCorporateEdition(string serial)
        {
            return License.IsProduct(serial, "RDMS-E");
        }

        public static bool IsDaldevelServer(string serial)
        {
            // A serial that cannot be parsed into a key counts as not being a server serial.
            var k = License.ExtractKey(serial);

            if (k == null)
            {
                return false;
            }

            // Matches any of the three edition codes that the other licence methods handle.
            return k.Match("RDMS-E") || k.Match("RDMSE") || k.Match("RDMSP");
        }

        public static bool IsPlatinumEdition(string serial)
        {
            return License.IsProduct(serial, "RDMSP");
        }

        public static bool IsSmallBusinessEdition(string serial)
        {
            return License.IsProduct(serial, "RDMSE");
        }

        public static bool IsSubscription(string serial)
        {
            return License.IsSubscription(serial);
        }

        public static bool IsTrial(string serial)
        {
            if (IsSmallBusinessEdition(serial))
            {
                return License.IsTrial(serial, "RDMSE", "");
            }
            if (IsCorporateEdition(serial))
            {
                return License.IsTrial(serial, "RDMS-E", "");
            }
            if (IsPlatinumEdition(serial))
            {
                return License.IsTrial(serial, "RDMSP", "");
            }

            return false;
        }

        /// <summary>
        /// Checks run in order: blacklist first, then server serials, then whether a key with a
        /// registration ID can be extracted. Any serial accepted by IsDaldevelServer is therefore
        /// rejected here, even if it is otherwise well formed.
        /// </summary>
        public static RegistrationError IsValidSerial(string serial)
        {
            if (License.IsInBlackList(serial))
            {
                return RegistrationError.BlackListedLicense;
            }

            if (IsDaldevelServer(serial))
            {
                return RegistrationError.DaldevelServerLicenseNotSupported;
            }

            var lic = License.ExtractKey(serial);
            if (lic == null || string.IsNullOrEmpty(lic.RegID))
            {
                return RegistrationError.InvalidLicense;
            }
            else
            {
                return RegistrationError.LicenseOK;
            }
        }

        /// <summary>
        /// Sends the code as a plain-text body to specificEmail through the default sender, without
        /// SSL. It returns false when no address is given.
        /// </summary>
        public static bool SendTwoFactorSmsCode(string host, int port, string userName, string password, string twoFactorValidationCode, string specificEmail)
        {
            string body = string.Format(MsgResources.SmsTwoFactorCodeBody, twoFactorValidationCode);
            return SendEmail(host, port, userName, password, specificEmail, body);
        }

        /// <summary>
        /// Twilio is called only when the account SID, the auth token and the sender number are all
        /// non-empty. Otherwise a Message carrying only an error text is returned and nothing is
        /// sent.
        /// </summary>
        public static Message SendTwoFactorSmsTwilio(string twilioAccountSid, string twilioAuthToken, string twilioFrom, TwoFactorInfo twoFactorInfo)
        {
            if (!string.IsNullOrEmpty(twilioAccountSid))
            {
                if (!string.IsNullOrEmpty(twilioAuthToken))
                {
                    if (!string.IsNullOrEmpty(twilioFrom))
                    {
                        return SmsManager.SendSms(twilioAccountSid, twilioAuthToken, twilioFrom, twoFactorInfo);
                    }
                }
            }

            return new Message { ErrorMessage = "No TwilioCredentials was not properly set" };
        }

        /// <summary>
        /// Unlike the SMS variant, the body is sent as HTML, and the caller may enable SSL and
        /// override the sender address.
        /// </summary>
        public static bool SendTwoFactorValidationCode(string host, int port, string userName, string password, string twoFactorValidationCode, string specificEmail, bool enableSsl = false, string fromEmail = null)
        {
            string body = string.Format(MsgResources.TwoFactorValidationCodeBody, twoFactorValidationCode);
            return SendEmail(host, port, userName, password, specificEmail, body, true, enableSsl, fromEmail);
        }

        /// <summary>
        /// Only checks that the server accepts the credentials. InitialCatalog and FailoverPartner
        /// are cleared, so a database that is missing or unavailable does not make this fail.
        /// </summary>
        public static TestDatabaseConnectionResult TestConnection(string connectionString)
        {
            if (string.IsNullOrEmpty(connectionString))
            {
                return new TestDatabaseConnectionResult(TestDatabaseConnectionCode.EmptyConnection);
            }
            var builder = new System.Data.SqlClient.SqlConnectionStringBuilder(connectionString) { InitialCatalog = string.Empty, FailoverPartner = string.Empty };

            using (System.Data.SqlClient.SqlConnection con = new System.Data.SqlClient.SqlConnection(builder.ToString()))
            {
                try
                {
                    con.Open();
                    return new TestDatabaseConnectionResult(TestDatabaseConnectionCode.Matched);
                }
                catch (Exception err)
                {
                    LogManager.LogSilentError(err);
                    // Every open failure, whether bad host, bad credentials or timeout, maps to
                    // NotMatched, with the driver message kept for display.
                    return new TestDatabaseConnectionResult(TestDatabaseConnectionCode.NotMatched, err.Message);
                }
            }
        }

        /// <summary>
        /// Opens the exact database named in the string and reads dbo.GlobalInfo. Success therefore
        /// means the database exists and carries this application's schema. Any failure, including
        /// a missing table, is reported as InvalidDatabase.
        /// </summary>
        public static TestDatabaseConnectionResult TestDatabaseConnection(string connectionString)
        {
            if (string.IsNullOrEmpty(connectionString))
            {
                return new TestDatabaseConnectionResult(TestDatabaseConnectionCode.EmptyConnection);
            }
            using (System.Data.SqlClient.SqlConnection con = new System.Data.SqlClient.SqlConnection(connectionString))
            {
                try
                {
                    // In diagnostic mode the connection string is shown to the user with any
                    // password replaced by asterisks before display.
                    if (OptionManager.Options.IsDebugLevel(DebugLevel.Diagnostic))
                    {
                        var provider = new System.Data.SqlClient.SqlConnectionStringBuilder(connectionString);
                        if (!string.IsNullOrEmpty(provider.Password))
                        {
                            provider.Password = "*****";
                        }
                        UIService.ShowMessage(string.Format(MsgResources.UsingConnectionStringX, provider));
                    }
                    con.Open();
                    System.Data.SqlClient.SqlCommand sqlCommand = new System.Data.SqlClient.SqlCommand("SELECT Version from dbo.GlobalInfo", con);
                    var reader = sqlCommand.ExecuteReader();
                    return new TestDatabaseConnectionResult(TestDatabaseConnectionCode.Matched);
                }
                catch (Exception err)
                {
                    bool success = LogManager.LogSilentError(err);
                    return new TestDatabaseConnectionResult(TestDatabaseConnectionCode.InvalidDatabase, err.Message);
                }
            }
        }

        /// <summary>
        /// Returns false without touching the database when TestDatabaseConnection fails. The
        /// result reflects Upgrade alone.
        /// </summary>
        public static bool UpdateDatabase(string name, string connectionString, string dbScriptPath, LogManager.LogMessageDelegate logMessage)
        {
            if (!TestDatabaseConnection(connectionString).IsOk)
            {
                return false;
            }

            var dbsource = new SQLServerConnectionDataSource { SilentUpdate = true, Name = name, ForceConnectionString = connectionString };

            // An empty path falls back to the temp DBScripts folder, which is created if missing.
            if (string.IsNullOrEmpty(dbScriptPath))
            {
                dbScriptPath = TempDBScriptDirectory;
            }

            bool res = dbsource.LoadUpgradeActionsFromFiles(dbScriptPath);
            return dbsource.Upgrade(true, logMessage);
        }

        /// <summary>
        /// Any exception from SmtpClient.Send propagates to the caller, so true only means the send
        /// call returned.
        /// </summary>
        private static bool ExecuteEmailSending(MailMessage message, string host, int port, string userName, string password, bool enableSsl = false)
        {
            SmtpClient client = new SmtpClient(host, port);
            client.EnableSsl = enableSsl;

            // Default Windows credentials are disabled. With an empty userName no credentials are
            // attached at all, and the SMTP session is attempted without authentication.
            client.UseDefaultCredentials = false;
            if (!string.IsNullOrEmpty(userName))
            {
                client.Credentials = new NetworkCredential(userName, password);
            }
            client.Send(message);
            return true;
        }

        /// <summary>
        /// Supplies the passphrase that EncryptPassword hashes into its TripleDES key. Changing it
        /// changes every value EncryptPassword produces.
        /// </summary>
        private static string EncryptPassCryptoKey()
        {
            return "DVLSStrongEncryptionKey";
        }

        /// <summary>
        /// Builds a single-recipient message with a fixed subject. An empty from falls back to
        /// SenderEmail, and MailAddress throws for malformed addresses.
        /// </summary>
        private static bool SendEmail(string host, int port, string userName, string password, string to, string body, bool htmlBody = false, bool enableSsl = false, string from = null)
        {
            // An empty recipient returns false before any message is built or any SMTP connection
            // is attempted.
            if (string.IsNullOrEmpty(to))
                return false;

            MailMessage mail = new MailMessage();
            mail.From = new MailAddress(string.IsNullOrEmpty(from) ? SenderEmail : from);
            if (!string.IsNullOrEmpty(to))
                mail.To.Add(new MailAddress(to));
            mail.Subject = "Daldevel Server Authentication";
            mail.IsBodyHtml = htmlBody;
            mail.Body = body;

            return ExecuteEmailSending(mail, host, port, userName, password, enableSsl);
        }
    }
}
