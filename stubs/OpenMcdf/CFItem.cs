// Stands in for OpenMcdf 2.x's CFItem: an entry (stream or storage) of a compound file, over OpenMcdf 3.3's Storage.
namespace OpenMcdf
{
    public abstract class CFItem
    {
        protected CFItem(Storage parent, string name)
        {
            Parent = parent;
            Name = name;
        }

        internal Storage Parent { get; }

        public string Name { get; }

        public abstract bool IsStream { get; }

        public bool IsStorage => !IsStream;
    }
}
