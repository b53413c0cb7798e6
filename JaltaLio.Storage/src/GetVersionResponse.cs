/*
 * Returns the version identifier found for the requested path.
 */
using System;

namespace JaltaLio.Storage
{
    public class GetVersionResponse
    {
        public string Version { get; set; }
    }
}
