// Stands in for Itenso.Rtf's RtfElementKind (the Itenso RTF parser is not served here).
namespace Itenso.Rtf
{
    public enum RtfElementKind
    {
        Tag,
        Group,
        Text
    }
}
