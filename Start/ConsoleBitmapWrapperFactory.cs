using System;
using System.IO;
using System.Security.Cryptography;
using Core.Graphics;

namespace Daldevel.RemoteDesktopManager.Start
{
    /// <summary>
    /// Decodes images on the console: a PNG's size is read from its header (other formats have no known size), the image
    /// is named by the MD5 of its bytes.
    /// </summary>
    public class ConsoleBitmapWrapperFactory : IBitmapWrapperFactory
    {
        private static readonly byte[] PngSignature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };

        public IBitmapWrapper Create(Stream stream)
        {
            var memory = new MemoryStream();
            stream.CopyTo(memory);
            byte[] bytes = memory.ToArray();

            int width = 0;
            int height = 0;
            if (bytes.Length >= 24 && StartsWith(bytes, PngSignature))
            {
                width = ReadBigEndian(bytes, 16);
                height = ReadBigEndian(bytes, 20);
            }

            using (var md5 = MD5.Create())
            {
                return new ConsoleBitmap("bitmap-" + BitConverter.ToString(md5.ComputeHash(bytes)).Replace("-", string.Empty), width, height);
            }
        }

        private static bool StartsWith(byte[] bytes, byte[] prefix)
        {
            for (int i = 0; i < prefix.Length; i++)
            {
                if (bytes[i] != prefix[i])
                {
                    return false;
                }
            }

            return true;
        }

        private static int ReadBigEndian(byte[] bytes, int offset)
        {
            return (bytes[offset] << 24) | (bytes[offset + 1] << 16) | (bytes[offset + 2] << 8) | bytes[offset + 3];
        }
    }
}
