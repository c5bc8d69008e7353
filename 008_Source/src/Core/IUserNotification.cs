using Core.Graphics;

namespace Core
{
    /// <summary>
    /// A notification shown to the user: its title, message and image.
    /// </summary>
    public interface IUserNotification
    {
        string Title { get; }

        string Message { get; }

        IImage Image { get; }
    }
}
