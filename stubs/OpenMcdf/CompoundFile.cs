// Stands in for OpenMcdf 2.x's CompoundFile over OpenMcdf 3.3's RootStorage. Files opened read-only are loaded to
// memory first, as 3.3 refuses writes to them; files opened for update are transacted, so only Commit writes them.
// Files are opened shared for reading and writing, as 2.x opens them.
using System;
using System.IO;

namespace OpenMcdf
{
    public class CompoundFile
    {
        private readonly RootStorage root;
        private readonly MemoryStream memory;
        private readonly bool readOnly;

        public CompoundFile(CFSVersion version, CFSConfiguration configuration)
        {
            memory = new MemoryStream();
            root = OpenMcdf.RootStorage.Create(memory, version == CFSVersion.Ver_3 ? Version.V3 : Version.V4, StorageModeFlags.LeaveOpen);
            RootStorage = new CFStorage(null, root, "Root Entry");
        }

        public CompoundFile(string fileName, CFSUpdateMode updateMode, CFSConfiguration configuration)
        {
            readOnly = updateMode == CFSUpdateMode.ReadOnly;
            var file = new FileStream(fileName, FileMode.Open, readOnly ? FileAccess.Read : FileAccess.ReadWrite, FileShare.ReadWrite);
            try
            {
                if (readOnly)
                {
                    memory = new MemoryStream();
                    using (file)
                    {
                        file.CopyTo(memory);
                    }

                    memory.Position = 0;
                    root = OpenMcdf.RootStorage.Open(memory, StorageModeFlags.LeaveOpen);
                }
                else
                {
                    root = OpenMcdf.RootStorage.Open(file, StorageModeFlags.Transacted);
                }
            }
            catch
            {
                file.Dispose();
                throw;
            }

            RootStorage = new CFStorage(null, root, "Root Entry");
        }

        public CFStorage RootStorage { get; }

        public void Commit()
        {
            if (readOnly || memory != null)
            {
                throw new InvalidOperationException("Cannot commit data of a compound file not opened for update");
            }

            root.Commit();
        }

        public void Save(string fileName)
        {
            root.Flush(true);
            File.WriteAllBytes(fileName, memory.ToArray());
        }

        public void Close()
        {
            root.Dispose();
        }
    }
}
