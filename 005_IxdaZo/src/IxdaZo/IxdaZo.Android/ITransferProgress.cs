/*
 * Progress snapshot for one transfer: a completion flag plus progress and size counters.
 */
using System;

namespace IxdaZo
{
    public interface ITransferProgress
    {
        Boolean Completed { get; }

        Int64 Progress { get; }

        Int64 Size { get; }
    }
}
