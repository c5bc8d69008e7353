namespace IxdaZo
{
    /// <summary>
    /// The kind of proxy a tunnel goes through.
    /// </summary>
    public enum ProxyTunnelType
    {
        Http,
        Socks4,
        Socks4a,
        Socks5,
    }
}
