/*
 * Exposes the name IxdaZo, without a file extension, as a compile-time constant.
 */
namespace IxdaZo
{
    public class IxdaZoPath
    {
        public const string DllPath = "IxdaZo";
    }
}
