// Stands in for OpenMcdf 2.x's CFStream: reads and writes a whole stream of OpenMcdf 3.3's Storage.
using System.IO;

namespace OpenMcdf
{
    public class CFStream : CFItem
    {
        internal CFStream(Storage parent, string name)
            : base(parent, name)
        {
        }

        public override bool IsStream => true;

        public byte[] GetData()
        {
            using (var stream = Parent.OpenStream(Name))
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }

        public void SetData(byte[] data)
        {
            using (var stream = Parent.OpenStream(Name))
            {
                stream.SetLength(0);
                stream.Write(data, 0, data.Length);
            }
        }
    }
}
