/*
 * Proxy kinds 0 to 6. SOCKS4, SOCKS4a, SOCKS5 and HTTP are aliases that share the PROXY_TYPE_
 * values, so a switch cannot list both names.
 */
namespace IxdaZo
{
    public enum ProxyType
    {
        PROXY_TYPE_NONE = 0,
        PROXY_TYPE_SOCKS4 = 1,
        PROXY_TYPE_SOCKS4A = 2,
        PROXY_TYPE_SOCKS5 = 3,
        PROXY_TYPE_HTTP = 4,
        PROXY_TYPE_SSH = 5,
        PROXY_TYPE_TELNET = 6,
        SOCKS4 = PROXY_TYPE_SOCKS4,
        SOCKS4a = PROXY_TYPE_SOCKS4A,
        SOCKS5 = PROXY_TYPE_SOCKS5,
        HTTP = PROXY_TYPE_HTTP,
    }
}
