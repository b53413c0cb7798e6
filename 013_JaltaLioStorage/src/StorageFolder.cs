namespace JaltaLio.Storage
{
    /// <summary>
    /// Chooses the root folder: Practice is the main folder, and HL7 is a subfolder under it.
    /// </summary>
    public enum StorageFolder
    {
        Practice = 1,
        HL7 = 2
    }
}
