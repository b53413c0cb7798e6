/*
 * Holds upload progress as a minimum, a maximum and a current value.
 */
namespace JaltaLio.DataAccess
{
    public class UploadProgress
    {
        public int Minimum { get; set; }
        public int Maximum { get; set; }
        public int Value { get; set; }
    }
}
