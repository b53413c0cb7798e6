/*
 * Filters versions under a path, optionally after a given path and between two modification times.
 */
using System;

namespace JaltaLio.Storage
{
    public class GetVersionsRequest
    {
        public string Path { get; set; }
        public string PathAfter { get; set; }
        public DateTime? ModifiedAfter { get; set; }
        public DateTime? ModifiedBefore { get; set; }
    }
}
