// Stands in for OpenMcdf 2.x's CFSVersion, mapped onto OpenMcdf 3.3's Version.
namespace OpenMcdf
{
    public enum CFSVersion
    {
        Ver_3 = 3,
        Ver_4 = 4
    }
}
