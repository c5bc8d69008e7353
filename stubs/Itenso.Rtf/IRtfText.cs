// Stands in for Itenso.Rtf's IRtfText: a run of text, escapes decoded.
namespace Itenso.Rtf
{
    public interface IRtfText : IRtfElement
    {
        string Text { get; }
    }
}
