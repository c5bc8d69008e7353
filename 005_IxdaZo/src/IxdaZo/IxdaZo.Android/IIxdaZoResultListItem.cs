/*
 * Read-only directory-listing entry: name, size, directory flag and modification time.
 */
using System;

namespace IxdaZo
{
    public interface IIxdaZoResultListItem
    {
        Boolean IsDirectory { get; }
        DateTime LastModified { get; }
        String Name { get; }
        Int64 Size { get; }
    }
}
