/*
 * Selects the root folder and path to download, with an optional stream to fill instead of
 * returning bytes.
 */
using System.IO;

namespace JaltaLio.Storage
{
    public class DownloadRequest
    {
        public StorageFolder StorageFolder { get; set; }
        public string Path { get; set; }
        public Stream Stream { get; set; }
    }
}
