// Stands for Edanmo.OleStorage, the OLE structured storage reader (not served): a storage of a compound
// file, handed on to OpenMcdf. Only the members the message reader calls.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Edanmo.OleStorage
{
    public class Storage
    {
        private readonly OpenMcdf.Storage storage;
        // Set on the storage opened from a file only; closing it closes the file.
        private readonly OpenMcdf.RootStorage root;

        public Storage(string path)
        {
            storage = root = OpenMcdf.RootStorage.OpenRead(path);
        }

        private Storage(OpenMcdf.Storage storage)
        {
            this.storage = storage;
        }

        public IEnumerable<StatStg> Elements()
        {
            return storage.EnumerateEntries().Select(e => new StatStg(e.Name, e.Type == OpenMcdf.EntryType.Storage ? StatStg.ElementType.Storage : StatStg.ElementType.Stream)).ToList();
        }

        public Storage OpenStorage(string name)
        {
            return new Storage(storage.OpenStorage(name));
        }

        public Stream OpenStream(string name)
        {
            return storage.OpenStream(name);
        }

        public void Close()
        {
            root?.Dispose();
        }
    }
}
