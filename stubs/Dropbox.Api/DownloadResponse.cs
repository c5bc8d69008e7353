// Stands in for the Dropbox.Api SDK's download response: the content read from the local store.
using System.Text;
using System.Threading.Tasks;
using Dropbox.Api.Files;

namespace Dropbox.Api
{
    internal class DownloadResponse : IDownloadResponse<FileMetadata>
    {
        readonly byte[] content;

        public DownloadResponse(byte[] content)
        {
            this.content = content;
        }

        public Task<string> GetContentAsStringAsync()
        {
            return Task.FromResult(Encoding.UTF8.GetString(content));
        }
    }
}
