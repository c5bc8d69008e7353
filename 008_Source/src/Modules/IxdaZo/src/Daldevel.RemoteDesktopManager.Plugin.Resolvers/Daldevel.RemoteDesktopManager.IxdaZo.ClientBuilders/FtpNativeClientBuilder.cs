/*
 * Copies an FTP connection's settings into this builder and then onto an FtpClient from the IxdaZo
 * library. The constructor takes a snapshot of host, credentials, SSH tunnel, proxy and security
 * options. When a private key is configured, it writes the key to a temporary file and records
 * that file. ProtocolConnection then applies the snapshot to a new or supplied client: an SSH
 * tunnel takes priority over a plain proxy, zero ports get protocol defaults, and the security
 * type selects implicit or explicit mode.
 */
using System.IO;
using IxdaZo;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.IxdaZo.ClientBuilders
{
    public class FtpNativeClientBuilder : BaseClientBuilder
    {
        public FtpNativeClientBuilder(FtpConnection ftpconnection)
        {
            this.Hostname = ftpconnection.Host;
            this.Port = ftpconnection.Port;
            this.Username = ftpconnection.UserName;
            this.Password = ftpconnection.Password;
            this.StartingLocation = ftpconnection.Directory;
            this.PromptForPassword = ftpconnection.AlwaysAskForPassword;
            this.SshHostname = ftpconnection.FtpSshHost;
            this.SshPort = ftpconnection.FtpSshPort;
            this.SshUsername = ftpconnection.FtpSshUserName;
            this.SshPassword = ftpconnection.FtpSshPassword;
            // SshKeyPassPhrase is taken from PrivateKeyPassPhrase, so the SSH key and the private
            // key share one passphrase value.
            this.SshKeyPassPhrase = ftpconnection.PrivateKeyPassPhrase;
            this.PrivateKeyType = ftpconnection.PrivateKeyType;
            this.Data = ftpconnection.PrivateKeyData;
            this.PrivateKeyPassPhrase = ftpconnection.PrivateKeyPassPhrase;
            // Only the ASCII transfer type sets this flag; every other transfer type leaves it
            // false.
            this.IsTransferAscii = ftpconnection.TransferType == FtpTransferType.ASCII;
            this.UseFtpOverSsh = ftpconnection.UseFtpOverSsh;
            this.PassiveMode = ftpconnection.PassiveMode;
            this.CommandReplyLogEnabled = ftpconnection.CommandReplyLogEnabled;
            // The connection's verbose level is narrowed to short to fit the client's VerboseLevel
            // property.
            this.VerboseLevel = (short)ftpconnection.VerboseLevel;
            this.SecurityType = ftpconnection.SecurityType;
            this.TLS = ftpconnection.TLS;
            this.SSL = ftpconnection.SSL;
            this.ClearCommandChannel = ftpconnection.ClearCommandChannel;
            this.SecureTransfers = ftpconnection.SecureTransfers;

            // For any key type other than None, the key is written to a temporary file so the
            // client can be given a key path.
            if (ftpconnection.PrivateKeyType != PrivateKeyType.None)
            {
                var pk = Managers.PrivateKeyManager.CreateTemporaryPrivateKeyFile(ftpconnection.PrivateKeyType, ftpconnection.PrivateKeyData, ftpconnection.PrivateKeyFileName);
                // The key type is switched to File only when a non-empty path comes back and the
                // file exists. Otherwise PrivateKeyType keeps the connection's value and
                // SshKeyFileName stays unset, so ProtocolConnection passes no key path.
                if (!string.IsNullOrEmpty(pk))
                {
                    if (File.Exists(pk))
                    {
                        this.PrivateKeyType = PrivateKeyType.File;
                        this.SshKeyFileName = pk;
                    }
                }
                this.PrivateKeyPassPhrase = ftpconnection.PrivateKeyPassPhrase;
            }
            this.UseProxy = ftpconnection.UseProxy;
            this.FtpProxyType = ftpconnection.ProxyType;
            this.ProxyHost = ftpconnection.ProxyUrl;
            this.ProxyPort = ftpconnection.ProxyPort;
            this.ProxyUser = ftpconnection.ProxyUserName;
            this.ProxyPassword = ftpconnection.ProxyPassword;
        }

        public bool ClearCommandChannel { get; set; }

        public bool CommandReplyLogEnabled { get; set; }

        public string Data { get; set; }

        public bool DoPrompt { get; set; }

        public string FileName { get; set; }

        public FtpProxyType FtpProxyType { get; set; }

        public string Hostname { get; set; }

        public bool IsTransferAscii { get; set; }

        public bool PassiveMode { get; set; }

        public string Password { get; set; }

        public int Port { get; set; }

        public string PrivateKeyPassPhrase { get; set; }

        public PrivateKeyType PrivateKeyType { get; set; }

        public bool PromptForPassword { get; set; }

        public string ProxyHost { get; set; }

        public string ProxyPassword { get; set; }

        public int ProxyPort { get; set; }

        public string ProxyUser { get; set; }

        public bool SecureTransfers { get; set; }

        public FtpSecurityType SecurityType { get; set; }

        public string SshHostname { get; set; }

        public string SshKeyFileName { get; set; }

        public string SshKeyPassPhrase { get; set; }

        public string SshPassword { get; set; }

        public int SshPort { get; set; }

        public string SshUsername { get; set; }

        public bool SSL { get; set; }

        public string StartingLocation { get; set; }

        public bool TLS { get; set; }

        public bool UseFtpOverSsh { get; set; }

        public bool UseProxy { get; set; }

        public string Username { get; set; }

        public short VerboseLevel { get; set; }

        public override IIxdaZoClient ProtocolConnection()
        {
            var ftpClient = new FtpClient();
            return ProtocolConnection(ftpClient);
        }

        /// <summary>
        /// Accepts a client the caller may have preconfigured, sets the builder's values on it and
        /// returns that same instance.
        /// </summary>
        public IIxdaZoClient ProtocolConnection(FtpClient ftpClient)
        {
            // The buffer size and channel count are fixed here and do not depend on the
            // connection's settings.
            ftpClient.TransferBufferSize = 20000;
            ftpClient.IsPassive = this.PassiveMode;
            ftpClient.TransferChannelCount = 3;

            ftpClient.Host = this.Hostname;
            ftpClient.Port = this.Port;
            ftpClient.User = this.Username;
            // The password is set only when non-empty, so an empty password leaves whatever the
            // client already holds.
            if (!string.IsNullOrEmpty(this.Password))
            {
                var secretPassword = global::IxdaZo.Classes.SecretStringUtils.FromString(this.Password);
                ftpClient.Password = secretPassword;
            }
            ftpClient.VerboseLevel = VerboseLevel;
            ftpClient.IsCommandReplyLogEnabled = CommandReplyLogEnabled;


            // SSH tunnelling is checked first, so UseProxy and the proxy fields are ignored
            // whenever UseFtpOverSsh is true. An SshPort of 0 becomes 22.
            if (this.UseFtpOverSsh == true)
            {
                ftpClient.ProxyType = ProxyType.PROXY_TYPE_SSH;
                ftpClient.ProxyHost = this.SshHostname;
                ftpClient.ProxyPort = this.SshPort == 0 ? 22 : this.SshPort;
                ftpClient.ProxyUser = this.SshUsername;
                if (!string.IsNullOrEmpty(this.SshPassword))
                {
                    var secretSshPassword = global::IxdaZo.Classes.SecretStringUtils.FromString(this.SshPassword);
                    ftpClient.ProxyPassword = secretSshPassword;
                }
                // This is assigned even when no temporary key file was created, in which case the
                // path is left unset.
                ftpClient.SshKeyPath = this.SshKeyFileName;
                if (!string.IsNullOrEmpty(this.SshKeyPassPhrase))
                {
                    var sshKeySecretPassword = global::IxdaZo.Classes.SecretStringUtils.FromString(this.SshKeyPassPhrase);
                    ftpClient.SshKeyPassword = sshKeySecretPassword;
                }

            }
            else if (this.UseProxy == true)
            {
                // The configured port is copied first, and the branches below replace it only when
                // it is 0. For example, port 0 with Socks5 becomes 1080, while 3128 with Http
                // stays 3128.
                ftpClient.ProxyHost = this.ProxyHost;
                ftpClient.ProxyPort = this.ProxyPort;
                ftpClient.ProxyUser = this.ProxyUser;
                if (!string.IsNullOrEmpty(this.ProxyPassword))
                {
                    var secreProxyPassword = global::IxdaZo.Classes.SecretStringUtils.FromString(this.ProxyPassword);
                    ftpClient.ProxyPassword = secreProxyPassword;
                }
                // If FtpProxyType matches none of the four cases, host, port and user are still
                // set but ProxyType and the port default are left unchanged.
                if (this.FtpProxyType == FtpProxyType.Http)
                {
                    ftpClient.ProxyType = ProxyType.PROXY_TYPE_HTTP;
                    ftpClient.ProxyPort = ftpClient.ProxyPort == 0 ? 80 : ftpClient.ProxyPort;
                }
                else if (this.FtpProxyType == FtpProxyType.Socks4)
                {
                    ftpClient.ProxyType = ProxyType.PROXY_TYPE_SOCKS4;
                    ftpClient.ProxyPort = ftpClient.ProxyPort == 0 ? 1080 : ftpClient.ProxyPort;
                }
                else if (this.FtpProxyType == FtpProxyType.Socks4a)
                {
                    ftpClient.ProxyType = ProxyType.PROXY_TYPE_SOCKS4A;
                    ftpClient.ProxyPort = ftpClient.ProxyPort == 0 ? 1080 : ftpClient.ProxyPort;
                }
                else if (this.FtpProxyType == FtpProxyType.Socks5)
                {
                    ftpClient.ProxyType = ProxyType.PROXY_TYPE_SOCKS5;
                    ftpClient.ProxyPort = ftpClient.ProxyPort == 0 ? 1080 : ftpClient.ProxyPort;
                }
            }

            // With security type None, none of the SSL/TLS channel flags or the Security mode are
            // touched.
            if (this.SecurityType != FtpSecurityType.None)
            {
                ftpClient.IsSslEnabled = this.SSL;
                ftpClient.IsTlsEnabled = this.TLS;
                ftpClient.IsControlChannelClear = this.ClearCommandChannel;
                ftpClient.IsDataChannelSecure = this.SecureTransfers;
                // Ssl maps to implicit security and Tls to explicit. Any other non-None value sets
                // the channel flags above but leaves Security as it was.
                if (this.SecurityType == FtpSecurityType.Ssl)
                {
                    ftpClient.Security = FtpClient.SecurityType.Implicit;
                }
                else if (this.SecurityType == FtpSecurityType.Tls)
                {
                    ftpClient.Security = FtpClient.SecurityType.Explicit;
                }
            }

            return ftpClient;
        }
    }
}
