// Stands in for the Android host's Java.Nio.Channels.OverlappingFileLockException: the file is locked already.
using System;

namespace Java.Nio.Channels
{
    public class OverlappingFileLockException : Exception
    {
    }
}
