// Stands in for Itenso.Rtf's text element.
namespace Itenso.Rtf.Model
{
    public class RtfText : IRtfText
    {
        public RtfText(string text)
        {
            Text = text;
        }

        public RtfElementKind Kind
        {
            get { return RtfElementKind.Text; }
        }

        public string Text { get; private set; }

        public override string ToString()
        {
            return Text;
        }
    }
}
