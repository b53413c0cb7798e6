namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// PatientBillsLocksLog.Action: the log shows 0 as "Locked" and any other value as
    /// "Unlocked".
    /// </summary>
    public enum PatientBillsLocksLogAction
    {
        Locked = 0,
        Unlock = 1
    }
}
