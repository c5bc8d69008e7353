// Stands in for Itenso.Rtf's IRtfParserListener: told of each group, control word and text run the parser meets.
namespace Itenso.Rtf
{
    public interface IRtfParserListener
    {
        void GroupBegin();

        void GroupEnd();

        void TagFound(IRtfTag tag);

        void TextFound(IRtfText text);
    }
}
