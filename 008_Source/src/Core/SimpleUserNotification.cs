using Core.Graphics;

namespace Core
{
    /// <summary>
    /// A notification made of a title, a message and an image.
    /// </summary>
    public class SimpleUserNotification : IUserNotification
    {
        public string Title { get; set; }

        public string Message { get; set; }

        public IImage Image { get; set; }
    }
}
