namespace Daldevel.RemoteDesktopManager.Business
{
    public class FtpConnection
    {
        public FtpApplication Application { get; set; }

        public string Host { get; set; }

        public int Port { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public string Directory { get; set; }

        public bool AlwaysAskForPassword { get; set; }

        public bool PassiveMode { get; set; } = true;

        public FtpTransferType TransferType { get; set; }

        public bool CommandReplyLogEnabled { get; set; }

        public int VerboseLevel { get; set; }

        public FtpSecurityType SecurityType { get; set; }

        public bool TLS { get; set; }

        public bool SSL { get; set; }

        public bool ClearCommandChannel { get; set; }

        public bool SecureTransfers { get; set; }

        public bool UseFtpOverSsh { get; set; }

        public string FtpSshHost { get; set; }

        public int FtpSshPort { get; set; }

        public string FtpSshUserName { get; set; }

        public string FtpSshPassword { get; set; }

        public PrivateKeyType PrivateKeyType { get; set; }

        public string PrivateKeyData { get; set; }

        public string PrivateKeyFileName { get; set; }

        public string PrivateKeyPassPhrase { get; set; }

        public bool UseProxy { get; set; }

        public FtpProxyType ProxyType { get; set; }

        public string ProxyUrl { get; set; }

        public int ProxyPort { get; set; }

        public string ProxyUserName { get; set; }

        public string ProxyPassword { get; set; }

        public string LocalPath { get; set; }

        public bool LogToFile { get; set; }

        public string LogPath { get; set; }

        public bool ShowLocalFiles { get; set; }

        public FtpConnection Clone()
        {
            return (FtpConnection)MemberwiseClone();
        }
    }
}
