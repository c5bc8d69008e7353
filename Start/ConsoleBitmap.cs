using Core.Graphics;

namespace Daldevel.RemoteDesktopManager.Start
{
    /// <summary>
    /// An image decoded on the console: its name and size; the console draws no pixels.
    /// </summary>
    public class ConsoleBitmap : IBitmapWrapper
    {
        public ConsoleBitmap(string name, int width, int height)
        {
            Name = name;
            Width = width;
            Height = height;
        }

        public string Name { get; private set; }

        public int Width { get; private set; }

        public int Height { get; private set; }
    }
}
