// Stands in for Itenso.Rtf's IRtfTag: a control word; ToString() and ValueAsText give the word with its parameter ("par", "b0").
namespace Itenso.Rtf
{
    public interface IRtfTag : IRtfElement
    {
        string Name { get; }

        string ValueAsText { get; }
    }
}
