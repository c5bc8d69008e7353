// Stands in for the Dropbox.Api SDK's FileMetadata: a file's entry with the time the server last wrote it.
using System;

namespace Dropbox.Api.Files
{
    public class FileMetadata : Metadata
    {
        internal FileMetadata(DateTime serverModified)
        {
            ServerModified = serverModified;
        }

        public DateTime ServerModified { get; }
    }
}
