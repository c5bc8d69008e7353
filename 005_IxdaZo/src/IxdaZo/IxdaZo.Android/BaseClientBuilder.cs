/*
 * Abstract factory with a single method that yields an IIxdaZoClient.
 */
namespace IxdaZo
{
    public abstract class BaseClientBuilder
    {
        public abstract IIxdaZoClient ProtocolConnection();
    }
}
