namespace Core.Graphics
{
    /// <summary>
    /// An image of the application, named by its resource.
    /// </summary>
    public interface IImage
    {
        string Name { get; }
    }
}
