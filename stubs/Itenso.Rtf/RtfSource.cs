// Stands in for Itenso.Rtf.Support's RtfSource: RTF held in a string.
namespace Itenso.Rtf.Support
{
    public class RtfSource : IRtfSource
    {
        public RtfSource(string rtf)
        {
            Content = rtf ?? string.Empty;
        }

        public string Content { get; private set; }
    }
}
