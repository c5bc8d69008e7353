/*
 * Turns a stored FTP connection record into a configured SFTP client of the IxdaZo library. The
 * constructor copies host, credentials, key and proxy settings into the builder's properties, and
 * swaps the key data for a temporary key file when one can be written. The parameterless
 * ProtocolConnection override creates a fresh SftpClient, and its overload pushes those properties
 * onto it. Passwords and passphrases are converted with FromString only when non-empty. Proxy
 * settings reach the client only when UseProxy is set.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using IxdaZo;
using IxdaZo.Classes;

namespace Daldevel.RemoteDesktopManager.IxdaZo.ClientBuilders
{
    public class SftpClientBuilder : global::IxdaZo.BaseClientBuilder
    {
        /// <summary>
        /// PrivateKeyType and Data start as the stored key type and key data; the block below may
        /// replace the type with File and set SshKeyFileName.
        /// </summary>
        public SftpClientBuilder( Daldevel.RemoteDesktopManager.Business.FtpConnection ftpConnection )
        {
            this.Hostname = ftpConnection.Host;
            this.Port = ftpConnection.Port;
            this.Username = ftpConnection.UserName;
            this.Password = ftpConnection.Password;
            this.StartingLocation = ftpConnection.Directory;
            this.PrivateKeyType = ftpConnection.PrivateKeyType;
            this.Data = ftpConnection.PrivateKeyData;
            this.PrivateKeyPassPhrase = ftpConnection.PrivateKeyPassPhrase;
            this.VerboseLevel = (short)ftpConnection.VerboseLevel;

            // When a key is configured, PrivateKeyManager writes it to a temporary file. Only if a
            // non-empty path comes back and the file exists does the builder switch to a
            // file-based key; otherwise SshKeyFileName stays unset and ProtocolConnection passes
            // no key to the client.
            if (ftpConnection != null && ftpConnection.PrivateKeyType != Daldevel.RemoteDesktopManager.PrivateKeyType.None)
            {
                var temporaryFile = PrivateKeyManager.CreateTemporaryPrivateKeyFile(ftpConnection.PrivateKeyType,
                    ftpConnection.PrivateKeyData, ftpConnection.PrivateKeyFileName);
                if (!string.IsNullOrEmpty(temporaryFile) && System.IO.File.Exists(temporaryFile))
                {
                    this.PrivateKeyType = PrivateKeyType.File;
                    SshKeyFileName = temporaryFile;
                }

                PrivateKeyPassPhrase = ftpConnection.PrivateKeyPassPhrase;
            }

            UseProxy = ftpConnection.UseProxy;
            FtpProxyType = ftpConnection.ProxyType;
            ProxyHost = ftpConnection.ProxyUrl;
            ProxyPort = ftpConnection.ProxyPort;
            ProxyUser = ftpConnection.ProxyUserName;
            ProxyPassword = ftpConnection.ProxyPassword;
        }

        public SftpClientBuilder( Daldevel.RemoteDesktopManager.Business.Connection connection )
            : this( connection.Ftp )
        {
        }

        public string Hostname { get; set; }

        public int Port { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public string SshKeyFileName { get; set; }

        public string StartingLocation { get; set; }

        public string Data { get; set; }

        public string PrivateKeyPassPhrase { get; set; }

        public string FileName { get; set; }

        public PrivateKeyType PrivateKeyType { get; set; }

        public int ProxyPort { get; set; }

        public string ProxyPassword { get; set; }

        public string ProxyHost { get; set; }

        public string ProxyUser { get; set; }

        public Daldevel.RemoteDesktopManager.FtpProxyType FtpProxyType { get; set; }

        public short VerboseLevel { get; set; }

        public bool UseProxy { get; set; }

        /// <summary>
        /// Works on a client the caller supplies and returns that same object as IIxdaZoClient, so
        /// settings can be applied to an existing instance.
        /// </summary>
        public IIxdaZoClient ProtocolConnection(SftpClient sftpClient)
        {
            sftpClient.TransferBufferSize = 20000;

            sftpClient.Host = this.Hostname;
            sftpClient.Port = this.Port;
            sftpClient.User = this.Username;


            // An empty password is skipped rather than converted, leaving the client's password as
            // it was.
            if (!string.IsNullOrEmpty(Password))
            {
                var pass = Password.FromString();
                sftpClient.Password = pass;
            }

            // The key path is set only when the constructor wrote a key file, and the passphrase
            // is applied only together with it; a passphrase without a file is ignored.
            if (!string.IsNullOrEmpty(this.SshKeyFileName))
            {
                sftpClient.SshKeyPath = this.SshKeyFileName;
                if (!string.IsNullOrEmpty(PrivateKeyPassPhrase))
                    sftpClient.SshKeyPassword = PrivateKeyPassPhrase.FromString();
            }

            sftpClient.VerboseLevel = VerboseLevel;

            if (UseProxy)
            {
                sftpClient.ProxyHost = this.ProxyHost;
                sftpClient.ProxyPort = this.ProxyPort;
                sftpClient.ProxyUser = this.ProxyUser;
                if (!string.IsNullOrEmpty(ProxyPassword))
                {
                    var pass = ProxyPassword.FromString();
                    sftpClient.ProxyPassword = pass;
                }

                // Each known proxy type sets the library's type and fills in a default port when
                // none was given: 80 for HTTP CONNECT and 1080 for the SOCKS variants. For
                // example, SOCKS5 with ProxyPort 0 ends up on 1080, while 3128 stays 3128. Any
                // other FtpProxyType leaves the client's proxy type untouched.
                if (FtpProxyType == Daldevel.RemoteDesktopManager.FtpProxyType.HTTP_CONNECT)
                {
                    sftpClient.ProxyType = global::IxdaZo.ProxyType.PROXY_TYPE_HTTP;
                    sftpClient.ProxyPort = sftpClient.ProxyPort == 0 ? 80 : sftpClient.ProxyPort;
                }
                else if (FtpProxyType == Daldevel.RemoteDesktopManager.FtpProxyType.SOCKS4)
                {
                    sftpClient.ProxyType = global::IxdaZo.ProxyType.PROXY_TYPE_SOCKS4;
                    sftpClient.ProxyPort = sftpClient.ProxyPort == 0 ? 1080 : sftpClient.ProxyPort;
                }
                else if (FtpProxyType == Daldevel.RemoteDesktopManager.FtpProxyType.SOCKS4a)
                {
                    sftpClient.ProxyType = global::IxdaZo.ProxyType.PROXY_TYPE_SOCKS4A;
                    sftpClient.ProxyPort = sftpClient.ProxyPort == 0 ? 1080 : sftpClient.ProxyPort;
                }
                else if (FtpProxyType == Daldevel.RemoteDesktopManager.FtpProxyType.SOCKS5)
                {
                    sftpClient.ProxyType = global::IxdaZo.ProxyType.PROXY_TYPE_SOCKS5;
                    sftpClient.ProxyPort = sftpClient.ProxyPort == 0 ? 1080 : sftpClient.ProxyPort;
                }
            }

            return sftpClient;
        }

        /// <summary>
        /// Each call creates a new SftpClient, so one builder can produce several independent
        /// clients with the same settings.
        /// </summary>
        public override global::IxdaZo.IIxdaZoClient ProtocolConnection()
        {
            var client = new SftpClient();
            return ProtocolConnection(client);
        }
    }
}
