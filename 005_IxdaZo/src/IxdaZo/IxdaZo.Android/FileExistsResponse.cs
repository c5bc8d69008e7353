/*
 * Choices a FileExist handler returns for a name conflict; RESPONSE_SKIP is an alias of
 * FILE_EXISTS_SKIP, value 0.
 */
using System;
namespace IxdaZo
{
    public enum FileExistsResponse
    {
        FILE_EXISTS_SKIP,
        FILE_EXISTS_ABORT,
        FILE_EXISTS_OVERWRITE,
        FILE_EXISTS_OVERWRITE_ALL,
        RESPONSE_SKIP = FILE_EXISTS_SKIP
    }

    public delegate global::IxdaZo.FileExistsResponse FileExistsEventHandler(Object sender, String fileName);
}
