/*
 * Four connection lifecycle states, numbered 0 through 3 in declaration order.
 */
namespace IxdaZo
{
    public enum ConnectionState
    {
        Disconnected,
        Connecting,
        Connected,
        Disconnecting
    }
}
