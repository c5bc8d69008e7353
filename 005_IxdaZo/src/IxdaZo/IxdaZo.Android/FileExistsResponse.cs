using System;
namespace IxdaZo
{
    public enum FileExistsResponse
    {
        FILE_EXISTS_SKIP,
        FILE_EXISTS_ABORT,
        FILE_EXISTS_OVERWRITE,
        FILE_EXISTS_OVERWRITE_ALL
    }

    public delegate IxdaZo.FileExistsResponse FileExistsEventHandler(Object sender, String fileName);
}
