/*
 * Holds version entries, each giving a path, its last modification time, version id and whether it
 * is deleted.
 */
using System;

namespace JaltaLio.Storage
{
    public class GetVersionsResponse
    {
        public GetVersionsResponseDetail[] Details { get; set; }
    }

    public class GetVersionsResponseDetail
    {
        public string Path { get; set; }
        public DateTime LastModified { get; set; }
        public string VersionId { get; set; }
        public bool Deleted { get; set; }
    }
}
