// Stands in for the Dropbox.Api SDK's GetMetadataError: the error of a metadata request (the path is not found).
namespace Dropbox.Api.Files
{
    public class GetMetadataError
    {
    }
}
