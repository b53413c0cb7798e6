namespace JaltaLio.Storage
{
    /// <summary>
    /// Chooses the root folder: Practice is the main folder, and HL7 is a subfolder under it.
    /// DeploymentStorage (files of the deployment storage client) and Database (database scripts,
    /// whose paths GetDatabaseScriptsPath roots) are read like Practice: the client and path decide.
    /// </summary>
    public enum StorageFolder
    {
        Practice = 1,
        HL7 = 2,
        DeploymentStorage = 3,
        Database = 4
    }
}
