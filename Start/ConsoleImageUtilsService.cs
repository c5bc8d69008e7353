using Core.Graphics;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager.Start
{
    /// <summary>
    /// The host's image drawing on the console, which draws no bitmaps: an image keeps its name at any size and has no
    /// encoded pixels.
    /// </summary>
    public class ConsoleImageUtilsService : IImageUtilsService
    {
        public IImage ResizeImage(IImage image, int width, int height)
        {
            return image;
        }

        public string ImageToBase64(IImage image, ImageFormat format)
        {
            return string.Empty;
        }
    }
}
