namespace Core.Graphics
{
    /// <summary>
    /// An image of the application, known by its resource name.
    /// </summary>
    public interface IImage
    {
        string Name { get; }
    }
}
