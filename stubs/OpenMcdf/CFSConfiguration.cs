// Stands in for OpenMcdf 2.x's CFSConfiguration; the OpenMcdf 3.3 package has no such flags (it recycles and erases by itself).
using System;

namespace OpenMcdf
{
    [Flags]
    public enum CFSConfiguration
    {
        Default = 1,
        SectorRecycle = 2,
        EraseFreeSectors = 4
    }
}
