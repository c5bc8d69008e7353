#if !ANDROID
#endif

namespace Daldevel.Utils
{
    public enum CompressionUtilsMode
    {
        None,
        DotNetGZipStream,
        DotNetDeflateStream,
        GZip = DotNetGZipStream,
        gzip = DotNetGZipStream,
    }
}
