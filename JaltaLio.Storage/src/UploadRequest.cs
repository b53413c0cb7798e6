/*
 * Carries the bytes to write at a path within the chosen storage folder.
 */
using JaltaLio.Storage;

namespace JaltaLio.Storage
{
    public class UploadRequest
    {        
        public StorageFolder StorageFolder { get; set; }
        public string Path { get; set; }
        public byte[] Bytes { get; set; }
    }
}
