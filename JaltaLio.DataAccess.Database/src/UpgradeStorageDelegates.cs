namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Hands one uploaded file (its storage path and bytes) to a custom upload.
    /// </summary>
    public delegate void CustomUploadDelegate(string path, byte[] bytes);

    /// <summary>
    /// Tells a custom upload that a batch of files under the folder is complete.
    /// </summary>
    public delegate void CustomUploadBatchDelegate(string initialPath, int count);
}
