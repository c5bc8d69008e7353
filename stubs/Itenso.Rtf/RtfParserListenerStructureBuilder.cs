// Stands in for Itenso.Rtf.Parser's RtfParserListenerStructureBuilder: builds the tree of groups, control words and text.
using System.Collections.Generic;
using Itenso.Rtf.Model;

namespace Itenso.Rtf.Parser
{
    public class RtfParserListenerStructureBuilder : IRtfParserListener
    {
        private readonly Stack<RtfGroup> open = new Stack<RtfGroup>();

        public IRtfGroup StructureRoot { get; private set; }

        public void GroupBegin()
        {
            var group = new RtfGroup();

            if (open.Count > 0)
            {
                open.Peek().Contents.Add(group);
            }
            else if (StructureRoot == null)
            {
                StructureRoot = group;
            }

            open.Push(group);
        }

        public void GroupEnd()
        {
            if (open.Count == 0)
            {
                throw new RtfException("Unbalanced '}' in RTF");
            }

            open.Pop();
        }

        public void TagFound(IRtfTag tag)
        {
            Current().Contents.Add(tag);
        }

        public void TextFound(IRtfText text)
        {
            var contents = Current().Contents;
            var last = contents.Count > 0 ? contents[contents.Count - 1] as IRtfText : null;

            if (last != null)
            {
                contents[contents.Count - 1] = new RtfText(last.Text + text.Text);
            }
            else
            {
                contents.Add(text);
            }
        }

        private RtfGroup Current()
        {
            if (open.Count == 0)
            {
                throw new RtfException("RTF content outside of a group");
            }

            return open.Peek();
        }
    }
}
