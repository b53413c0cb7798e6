/*
 * Holds progress for a file copy as a minimum, a maximum, a current value and a file name.
 */
namespace JaltaLio.DataAccess
{
    public class CopyFilesProgress
    {
        public int Minimum { get; set; }
        public int Maximum { get; set; }
        public int Value { get; set; }
        public string FileName { get; set; }
    }
}
