// Stands in for the Dropbox.Api SDK's file routes (metadata, download, upload) over the local store of DropboxStore.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Dropbox.Api.Files.Routes
{
    public class FilesUserRoutes
    {
        internal FilesUserRoutes()
        {
        }

        public Task<Metadata> GetMetadataAsync(string path)
        {
            return Task.Run(() =>
            {
                var local = DropboxStore.LocalPath(path);
                if (File.Exists(local))
                {
                    return (Metadata)new FileMetadata(File.GetLastWriteTimeUtc(local));
                }

                if (Directory.Exists(local))
                {
                    return new Metadata();
                }

                throw new ApiException<GetMetadataError>("path/not_found/");
            });
        }

        public Task<IDownloadResponse<FileMetadata>> DownloadAsync(string path)
        {
            return Task.Run(() =>
            {
                var local = DropboxStore.LocalPath(path);
                if (!File.Exists(local))
                {
                    throw new FileNotFoundException("path/not_found/", path);
                }

                return (IDownloadResponse<FileMetadata>)new DownloadResponse(File.ReadAllBytes(local));
            });
        }

        public Task<FileMetadata> UploadAsync(string path, WriteMode mode, bool autorename, DateTime? clientModified, bool mute, Stream body)
        {
            var content = new MemoryStream();
            body.CopyTo(content);
            return Task.Run(() =>
            {
                var local = DropboxStore.LocalPath(path);
                Directory.CreateDirectory(Path.GetDirectoryName(local));
                File.WriteAllBytes(local, content.ToArray());
                return new FileMetadata(File.GetLastWriteTimeUtc(local));
            });
        }
    }
}
