/*
 * Names a source file, its version and the target path for a copy.
 */
namespace JaltaLio.Storage
{
    public class CopyRequest
    {
        public string SourcePath { get; set; }
        public string SourceVersion { get; set; }
        public string TargetPath { get; set; }
    }
}
