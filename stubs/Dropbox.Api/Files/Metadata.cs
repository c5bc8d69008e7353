// Stands in for the Dropbox.Api SDK's Metadata: a file's or folder's entry.
namespace Dropbox.Api.Files
{
    public class Metadata
    {
        public FileMetadata AsFile => this as FileMetadata;
    }
}
