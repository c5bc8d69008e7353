// Stands in for OpenMcdf 2.x's CFStorage over OpenMcdf 3.3's Storage.
using System;

namespace OpenMcdf
{
    public class CFStorage : CFItem
    {
        private readonly Storage storage;

        internal CFStorage(Storage parent, Storage storage, string name)
            : base(parent, name)
        {
            this.storage = storage;
        }

        public override bool IsStream => false;

        public CFStorage TryGetStorage(string name)
        {
            return storage.TryOpenStorage(name, out var child) ? new CFStorage(storage, child, name) : null;
        }

        public CFStorage AddStorage(string name)
        {
            return new CFStorage(storage, storage.CreateStorage(name), name);
        }

        public CFStream TryGetStream(string name)
        {
            return storage.TryGetEntryInfo(name, out var info) && info.Type == EntryType.Stream ? new CFStream(storage, name) : null;
        }

        public CFStream GetStream(string name)
        {
            return TryGetStream(name) ?? throw new System.IO.FileNotFoundException("Stream not found", name);
        }

        public CFStream AddStream(string name)
        {
            storage.CreateStream(name).Dispose();
            return new CFStream(storage, name);
        }

        public void Delete(string name)
        {
            storage.Delete(name);
        }

        public void VisitEntries(Action<CFItem> action, bool recursive)
        {
            foreach (var info in storage.EnumerateEntries())
            {
                if (info.Type == EntryType.Stream)
                {
                    action(new CFStream(storage, info.Name));
                }
                else
                {
                    var child = TryGetStorage(info.Name);
                    action(child);
                    if (recursive)
                    {
                        child.VisitEntries(action, true);
                    }
                }
            }
        }
    }
}
