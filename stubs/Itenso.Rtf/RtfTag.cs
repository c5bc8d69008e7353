// Stands in for Itenso.Rtf's control-word element.
namespace Itenso.Rtf.Model
{
    public class RtfTag : IRtfTag
    {
        public RtfTag(string name, string parameter)
        {
            Name = name;
            ValueAsText = name + parameter;
        }

        public RtfElementKind Kind
        {
            get { return RtfElementKind.Tag; }
        }

        public string Name { get; private set; }

        public string ValueAsText { get; private set; }

        public override string ToString()
        {
            return ValueAsText;
        }
    }
}
