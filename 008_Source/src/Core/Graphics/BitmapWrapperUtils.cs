using System.IO;

namespace Core.Graphics
{
    /// <summary>
    /// Images read from encoded bytes. The host draws no bitmaps: an image read from bytes is named by the MD5 of its bytes.
    /// </summary>
    public static class BitmapWrapperUtils
    {
        public static IImage FromStream(Stream stream)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                return Image.ImageNamed("bitmap-" + System.BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty));
            }
        }
    }
}
