/*
 * Asks for the version of a path last modified before a given time.
 */
using System;

namespace JaltaLio.Storage
{
    public class GetVersionRequest
    {
        public string Path { get; set; }
        public DateTime ModifiedBefore { get; set; }
    }
}
