/*
 * Copies the TFTP-related settings of an FtpConnection into builder properties, then applies some
 * of them to a TftpClient when a protocol connection is requested. The parameterless override
 * creates a new TftpClient and hands it to the overload, which sets host, port, verbosity and
 * command-reply logging on it and returns that same instance.
 */
using Daldevel;
using IxdaZo;
using Daldevel.RemoteDesktopManager.Business;

namespace Services.Android.IxdaZo.ClientBuilders
{
    public class TFTPNativeClientBuilder:BaseClientBuilder
    {
        public TFTPNativeClientBuilder(FtpConnection ftpConnection)
        {
            Host = ftpConnection.Host;
            Port = ftpConnection.Port;
            LocalPath = ftpConnection.LocalPath;
            LogToFile = ftpConnection.LogToFile;
            LogPath = ftpConnection.LogPath;
            ShowLogs = ftpConnection.CommandReplyLogEnabled;
            Verbose = ftpConnection.VerboseLevel;
            ShowLocalFiles = ftpConnection.ShowLocalFiles;
        }

        /// <summary>
        /// Delegates through connection.Ftp, so a connection whose Ftp is null fails in the other
        /// constructor when it reads Host.
        /// </summary>
        public TFTPNativeClientBuilder(Connection connection)
            : this(connection.Ftp)
        {
        }

        public string Host { get; set; }

        public string LocalPath { get; set; }

        public string LogPath { get; set; }

        public bool LogToFile { get; set; }

        public int Port { get; set; }

        public bool ShowLocalFiles { get; set; }

        public bool ShowLogs { get; set; }

        public int Verbose { get; set; }

        public IIxdaZoClient ProtocolConnection(TftpClient tftpClient)
        {
            // LocalPath, LogToFile, LogPath and ShowLocalFiles are kept on the builder but not
            // applied to the client here.
            tftpClient.Host = Host;
            tftpClient.Port = Port;

            tftpClient.VerboseLevel = (short)Verbose;
            tftpClient.IsCommandReplyLogEnabled = ShowLogs;

            return tftpClient;
        }

        public override IIxdaZoClient ProtocolConnection()
        {
            var protocol = new TftpClient();
            return ProtocolConnection(protocol);
        }
    }
}
