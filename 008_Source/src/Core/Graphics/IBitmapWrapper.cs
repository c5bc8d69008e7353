namespace Core.Graphics
{
    /// <summary>
    /// An image decoded from bytes, with its size in pixels.
    /// </summary>
    public interface IBitmapWrapper : IImage
    {
        int Width { get; }

        int Height { get; }
    }
}
