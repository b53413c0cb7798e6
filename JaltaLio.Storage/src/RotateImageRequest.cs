/*
 * Names an image and whether to rotate it left or right.
 */
namespace JaltaLio.Storage
{
    public class RotateImageRequest
    {
        public string Path { get; set; }
        public bool RotateLeft { get; set; }
        public bool RotateRight { get; set; }
    }
}
