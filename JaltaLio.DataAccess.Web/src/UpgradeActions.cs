/*
 * Queues and queries database maintenance actions (restores, backups, version upgrades and
 * cancellations) through the UpgradeActions routes of the shared Client. Each method packs its
 * arguments into a name-keyed dictionary and sends it with a single request. Reads come back as a
 * DataSet or DataRow, Insert methods return the int from the server, and Cancel methods return
 * nothing. Unlike the table classes beside it, no method here clears any cache.
 */
using System;
using System.Data;
using System.Collections.Generic;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web.Common;
using System.Net.Http;
using JaltaLio.Tracing;


namespace JaltaLio.DataAccess.Web
{
    public class UpgradeActions : DataAccessObject, IUpgradeActions
    {
        /// <summary>
        /// Pages through completed actions. page, pageSize, filter, sort column and direction are
        /// not validated here, so zero, negative or null values go out as they are.
        /// </summary>
        public DataSet GetCompleted(int page, int pageSize, string filter, UpgradeActionCompletedOrderby orderBy, bool orderAscending)
        {
            var queryStrings = new Dictionary<string, object>
            {
                { "page", page },
                { "pageSize", pageSize },
                { "filter", filter },
                { "orderBy", orderBy },
                { "orderAscending", orderAscending }
            };

            // Uses POST even for this read, passing the dictionary as the request values.
            return Client.GetDataSet("UpgradeActions/GetCompleted", "POST", queryStrings);
        }

        /// <summary>
        /// Mirrors GetCompleted but takes the UpgradeActionPendingOrderby enum, so each list has
        /// its own type of sort column.
        /// </summary>
        public DataSet GetPending(int page, int pageSize, string filter, UpgradeActionPendingOrderby orderBy, bool orderAscending)
        {
            var queryStrings = new Dictionary<string, object>
            {
                { "page", page },
                { "pageSize", pageSize },
                { "filter", filter },
                { "orderBy", orderBy },
                { "orderAscending", orderAscending }
            };

            return Client.GetDataSet("UpgradeActions/GetPending", "POST", queryStrings);
        }

        public DataSet GetDetailById(int nId)
        {
            var queryStrings = new Dictionary<string, object>
            {
                { "nId", nId }
            };

            return Client.GetDataSet("UpgradeActions/GetDetailById", "POST", queryStrings);
        }

        /// <summary>
        /// Sends no parameters, so callers cannot narrow what comes back; the single DataRow is
        /// determined entirely by the route.
        /// </summary>
        public DataRow GetPendingAndStartedByMembershipUserName()
        {
            return Client.GetDataRow("UpgradeActions/GetPendingAndStartedByMembershipUserName", "POST");
        }

        /// <summary>
        /// The three InsertRestore methods differ only in how the source is named: a base database
        /// name, a storage path or another practice name. All three send practice,
        /// bKeepThirdPartyIds, strUsername and nDBClusterId the same way.
        /// </summary>
        public int InsertRestoreFromBaseBatabase(string practice, string strBaseDatabaseName, bool bKeepThirdPartyIds,
			string strUsername, int nDBClusterId)
        {
            var queryStrings = new Dictionary<string, object>
            {
                { "practice", practice },
                { "strBaseDatabaseName", strBaseDatabaseName },
                { "bKeepThirdPartyIds", bKeepThirdPartyIds },
                { "strUsername", strUsername },
                { "nDBClusterId", nDBClusterId }
            };

            return Client.Execute<int>("UpgradeActions/InsertRestoreFromBaseBatabase", "POST", queryStrings);
        }

		public int InsertRestoreFromStorage(string practice, string strStoragePath, bool bKeepThirdPartyIds,
			string strUsername, int nDBClusterId)
		{
			var queryStrings = new Dictionary<string, object>
			{
				{ "practice", practice },
				{ "strStoragePath", strStoragePath },
				{ "bKeepThirdPartyIds", bKeepThirdPartyIds },
				{ "strUsername", strUsername },
				{ "nDBClusterId", nDBClusterId }
			};

			return Client.Execute<int>("UpgradeActions/InsertRestoreFromStorage", "POST", queryStrings);
		}

		public int InsertRestoreFromPractice(string practice, string strPracticeName, bool bKeepThirdPartyIds,
			string strUsername, int nDBClusterId)
		{
			var queryStrings = new Dictionary<string, object>
			{
				{ "practice", practice },
				{ "strPracticeName", strPracticeName },
				{ "bKeepThirdPartyIds", bKeepThirdPartyIds },
				{ "strUsername", strUsername },
				{ "nDBClusterId", nDBClusterId }
			};

			return Client.Execute<int>("UpgradeActions/InsertRestoreFromPractice", "POST", queryStrings);
		}

		/// <summary>
		/// The backup takes no cluster id and no third-party flag, only the practice, target path
		/// and user.
		/// </summary>
		public int InsertBackupToStorage(string practice, string strStoragePath, string strUsername)
        {
            var queryStrings = new Dictionary<string, object>
            {
                { "practice", practice },
                { "strStoragePath", strStoragePath },
                { "strUsername", strUsername }
            };

            return Client.Execute<int>("UpgradeActions/InsertBackupToStorage", "POST", queryStrings);
        }

        /// <summary>
        /// Sends the whole practices array as one value, so one call covers several practices. An
        /// empty or null array is passed on without checks.
        /// </summary>
        public int InsertUpgradeToVersion(string[] practices, string strVersion, string strUsername, int nDBClusterId)
        {
            var queryStrings = new Dictionary<string, object>
            {
                { "practices", practices },
                { "strVersion", strVersion },
                { "strUsername", strUsername },
                { "nDBClusterId", nDBClusterId }
            };

            return Client.Execute<int>("UpgradeActions/InsertUpgradeToVersion", "POST", queryStrings);
        }

        /// <summary>
        /// Same as InsertUpgradeToVersion plus dtScheduleDate. The DateTime goes into the
        /// dictionary as given, with no time-zone conversion here.
        /// </summary>
        public int InsertScheduledUpgradeToVersion(string[] practices, string strVersion, DateTime dtScheduleDate, string strUsername, int nDBClusterId)
        {
            var queryStrings = new Dictionary<string, object>
            {
                { "practices", practices },
                { "strVersion", strVersion },
                { "dtScheduleDate", dtScheduleDate },
                { "strUsername", strUsername },
                { "nDBClusterId", nDBClusterId }
            };

            return Client.Execute<int>("UpgradeActions/InsertscheduledUpgradeToVersion", "POST", queryStrings);
        }

        /// <summary>
        /// Cancels by practice list with PUT. CancelById instead targets a single action by its
        /// nId.
        /// </summary>
        public void Cancel(string[] practices, string strUsername)
        {
            var queryStrings = new Dictionary<string, object>
            {
                { "practices", practices },
                { "strUsername", strUsername }
            };

            Client.Execute("UpgradeActions/Cancel", "PUT", queryStrings);
        }

        public void CancelById(int nId, string strUsername)
        {
            var queryStrings = new Dictionary<string, object>
            {
                { "nId", nId },
                { "strUsername", strUsername }
            };

            Client.Execute("UpgradeActions/CancelById", "PUT", queryStrings);
        }
    }
}
