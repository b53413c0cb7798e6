/*
 * Names database maintenance actions as integer codes: three restore sources, a backup to storage,
 * version upgrades and a cluster switch.
 */
namespace JaltaLio.DataAccess
{
    /// <summary>
    /// Database maintenance actions; None is 0.
    /// </summary>
    public enum UpgradeActionTypes
    {
        None = 0,
        RestoreFromBaseDatabase = 1,
        RestoreFromStorage = 2,
        RestoreFromPractice = 3,
        BackupToStorage = 4,
        UpgradeToVersion = 5,
        ScheduleUpgradeToVersion = 6,
        SwitchDatabaseCluster = 7,
        UpgradeToVersionWithDBCluster = 8
    }
}
