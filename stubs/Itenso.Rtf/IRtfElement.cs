// Stands in for Itenso.Rtf's IRtfElement: one element of a parsed RTF group.
namespace Itenso.Rtf
{
    public interface IRtfElement
    {
        RtfElementKind Kind { get; }
    }
}
