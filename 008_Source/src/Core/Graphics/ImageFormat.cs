namespace Core.Graphics
{
    /// <summary>
    /// The file format of an image.
    /// </summary>
    public enum ImageFormat
    {
        Png,
        Jpeg,
        Bmp
    }
}
