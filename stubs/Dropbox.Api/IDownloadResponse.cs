// Stands in for the Dropbox.Api SDK's IDownloadResponse<T>: a downloaded file's content.
using System.Threading.Tasks;

namespace Dropbox.Api
{
    public interface IDownloadResponse<T>
    {
        Task<string> GetContentAsStringAsync();
    }
}
