namespace Core.Graphics
{
    public enum ImageFormat
    {
        Png,
        Jpeg,
        Bmp
    }
}
