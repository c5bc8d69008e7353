/*
 * Where proxy host names resolve: any, local preferred, local only or remote only; values 0 to 3.
 */
namespace IxdaZo
{
    public enum ProxyResolveHint
    {
        PROXY_RESOLVE_ANY = 0,
        PROXY_RESOLVE_PREFER_LOCAL = 1,
        PROXY_RESOLVE_FORCE_LOCAL = 2,
        PROXY_RESOLVE_FORCE_REMOTE = 3
    }
}
