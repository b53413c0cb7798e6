/*
 * Declares database upgrade actions. It offers paged, filtered and ordered reads of completed and
 * pending actions, and inserts for restore, backup, upgrade and scheduled upgrade that each return
 * an int. Actions can be cancelled by practice names or by id.
 */
namespace JaltaLio.DataAccess {
    using System;
    using System.Data;

    public interface IUpgradeActions : IDataAccessObject {
        /// <summary>
        /// Completed and pending reads use different order-by enums, each with an ascending flag.
        /// </summary>
        DataSet GetCompleted(int page, int pageSize, string filter, UpgradeActionCompletedOrderby orderBy, bool orderAscending);
        DataSet GetPending(int page, int pageSize, string filter, UpgradeActionPendingOrderby orderBy, bool orderAscending);
        DataSet GetDetailById(int nId);
        DataRow GetPendingAndStartedByMembershipUserName();
        int InsertRestoreFromBaseBatabase(string practice, string strBaseDatabaseName, bool bKeepThirdPartyIds, string strUsername, int nDBClusterId);
        int InsertRestoreFromStorage(string practice, string strStoragePath, bool bKeepThirdPartyIds, string strUsername, int nDBClusterId);
        int InsertRestoreFromPractice(string practice, string strPracticeName, bool bKeepThirdPartyIds, string strUsername, int nDBClusterId);
        int InsertBackupToStorage(string practice, string strStoragePath, string strUsername);
        /// <summary>
        /// Upgrades take an array of practices, while restores and backups take one practice
        /// string.
        /// </summary>
        int InsertUpgradeToVersion(string[] practices, string strVersion, string strUsername, int nDBClusterId);
        int InsertScheduledUpgradeToVersion(string[] practices, string strVersion, DateTime dtScheduleDate, string strUsername, int nDBClusterId);
        void Cancel(string[] practices, string strUsername);
        void CancelById(int nId, string strUsername);
    }
}
