namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// What a reachability check needs to know of an entry.
    /// </summary>
    public class IsOnlineParameter
    {
        public string Host { get; set; }

        public int Port { get; set; }

        public IsOnlineParameter()
        {
        }

        public IsOnlineParameter(string host)
        {
            Host = host;
        }

        public PingConnectionMethod Method { get; set; }

        public int PacketCount { get; set; }

        public string ResolvedHostIP { get; set; }
    }
}
