using System;
using System.IO;

namespace Daldevel.Utils
{
    public static class CompressionUtils
    {
        public static byte[] CompressBytes(byte[] data, CompressionUtilsMode mode)
        {
            switch (mode)
            {
                case CompressionUtilsMode.DotNetGZipStream:
                    return Transform(data, StreamUtils.GetCompressedGZipStream);
                case CompressionUtilsMode.DotNetDeflateStream:
                    return Transform(data, StreamUtils.GetCompressedDeflateGZipStream);
                default:
                    return data;
            }
        }

        public static string CompressStringBase64(string text)
        {
            return StringUtils.CompressString(text);
        }

        public static byte[] Decompress(byte[] data, CompressionUtilsMode mode)
        {
            switch (mode)
            {
                case CompressionUtilsMode.DotNetGZipStream:
                    return Transform(data, StreamUtils.GetUncompressedGZipStream);
                case CompressionUtilsMode.DotNetDeflateStream:
                    return Transform(data, StreamUtils.GetUncompressedDeflateStream);
                default:
                    return data;
            }
        }

        public static string DecompressBase64AsString(string compressedText)
        {
            return StringUtils.DecompressString(compressedText);
        }

        private static byte[] Transform(byte[] data, Func<Stream, Stream> transform)
        {
            if (data == null)
            {
                return null;
            }

            using (var input = new MemoryStream(data))
            using (Stream output = transform(input))
            {
                return StreamUtils.ToArray(output);
            }
        }
    }
}
