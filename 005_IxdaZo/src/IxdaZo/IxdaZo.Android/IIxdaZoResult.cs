/*
 * Result of a completed operation: its handle, command type, completion code, per-item details and
 * listing entries.
 */
using System;

namespace IxdaZo
{
    public interface IIxdaZoResult
    {
        BaseTransferItem[] Details { get; }
        ResultType IxdaZoCommandType { get; }
        IntPtr Id { get; }
        CompletionCode Result { get; }

        IIxdaZoResultListItem[] GetList();
    }
}
