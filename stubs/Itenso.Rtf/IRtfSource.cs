// Stands in for Itenso.Rtf's IRtfSource: the RTF text a parser reads.
namespace Itenso.Rtf
{
    public interface IRtfSource
    {
        string Content { get; }
    }
}
