using Core.Graphics;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Picture work on the application's images. The images here are known by name only, with no pixels (the icons
    /// are the phone application's drawables), so there is no picture to resize or encode: none is given, and the
    /// callers leave the icon out.
    /// </summary>
    public static class ImageUtilsService
    {
        public static IImage ResizeImage(IImage image, int width, int height)
        {
            return null;
        }

        public static string ImageToBase64(IImage image, ImageFormat format)
        {
            return null;
        }
    }
}
