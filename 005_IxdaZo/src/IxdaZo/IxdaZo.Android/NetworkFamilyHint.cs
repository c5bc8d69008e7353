/*
 * Address-family hints with explicit values 100 through 104, not starting at zero.
 */
namespace IxdaZo
{
    public enum NetworkFamilyHint
    {
        IPV_ANY = 100,
        PREFER_IPV4 = 101,
        PREFER_IPV6 = 102,
        FORCE_IPV4 = 103,
        FORCE_IPV6 = 104,
    }
}
