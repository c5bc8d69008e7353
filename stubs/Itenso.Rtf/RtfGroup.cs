// Stands in for Itenso.Rtf's group element.
using System.Collections.Generic;

namespace Itenso.Rtf.Model
{
    public class RtfGroup : IRtfGroup
    {
        private readonly List<IRtfElement> contents = new List<IRtfElement>();

        public RtfElementKind Kind
        {
            get { return RtfElementKind.Group; }
        }

        public IList<IRtfElement> Contents
        {
            get { return contents; }
        }
    }
}
