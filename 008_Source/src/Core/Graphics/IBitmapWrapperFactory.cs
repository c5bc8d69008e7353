using System.IO;

namespace Core.Graphics
{
    /// <summary>
    /// The host's image decoder.
    /// </summary>
    public interface IBitmapWrapperFactory
    {
        IBitmapWrapper Create(Stream stream);
    }
}
