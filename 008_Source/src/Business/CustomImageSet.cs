using Core.Graphics;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A custom icon in its two sizes, by name.
    /// </summary>
    public class CustomImageSet
    {
        public string ImageName { get; set; }

        public string ImageMD5 { get; set; }

        public IImage LargeImage { get; set; }

        public IImage SmallImage { get; set; }
    }
}
