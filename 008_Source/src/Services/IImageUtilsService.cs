using Core.Graphics;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The host's image drawing: resizing an image and encoding it.
    /// </summary>
    public interface IImageUtilsService
    {
        IImage ResizeImage(IImage image, int width, int height);

        string ImageToBase64(IImage image, ImageFormat format);
    }
}
