namespace Core.Graphics
{
    public class Image : IImage
    {
        private Image(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public static IImage ImageNamed(string name)
        {
            return string.IsNullOrEmpty(name) ? null : new Image(name);
        }
    }
}
