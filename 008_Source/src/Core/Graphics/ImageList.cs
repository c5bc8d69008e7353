namespace Core.Graphics
{
    /// <summary>
    /// A list of images that views show by index.
    /// </summary>
    public class ImageList
    {
        public ImageCollection Images { get; } = new ImageCollection();
    }
}
