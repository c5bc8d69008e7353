// Stands in for OpenMcdf 2.x's CFSUpdateMode.
namespace OpenMcdf
{
    public enum CFSUpdateMode
    {
        ReadOnly,
        Update
    }
}
