using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using MySql.Data.MySqlClient;
using Ionic.Zip;
using JaltaLio.Storage;
using JaltaLio.HL7;
using Amazon.CloudFormation;
using Amazon.CloudFormation.Model;
using System.Threading;
using System.IO;
using System.Threading.Tasks;

namespace JaltaLio.DataAccess.Database
{
	/// ****************************************************************
	/// Class to access UpgradeActions table and domains
	/// ****************************************************************

	public class UpgradeActions : DataAccessObject, IUpgradeActions, IDataAccessObject
	{
		private object lockCopy = new object();

		/// <summary>
		/// Obtains DataTable with last upgrade dates by MembershipUserNames.
		/// </summary>
		/// <param name="strNames">the array of MembershipUserNames.</param>
		/// <returns>the DataTable with last upgrade dates by MembershipUserNames.</returns>
		public DataTable GetLastUpgradeDates(string[] strNames)
		{
			string strPractices = "";
			if ((strNames != null) && (strNames.Length > 0))
			{
				// The IN clause is added only for a non-empty list. A null or empty list returns
				// every practice.
				strPractices = " AND Practices.MembershipUserName IN (??strNames)";
			}

			string sql = @"
                SELECT Practices.MembershipUserName, MAX(UpgradeActions.CompletedDate) As LastUpgradeDate
                FROM {PracticesPrefix}UpgradeActions
                    INNER JOIN {PracticesPrefix}Practices AS Practices ON UpgradeActions.PracticeId = Practices.PracticeId
                WHERE UpgradeActions.Action IN (5,6) AND
                      UpgradeActions.Completed AND
                      NOT UpgradeActions.Canceled
                      " + strPractices + @"  
                GROUP BY Practices.MembershipUserName";

			var parameters = new Dictionary<string, object>
			{
				{ "??strNames", strNames }
			};

			// Get the DataTable
			return Client.GetDataTable(sql, parameters);
		}

		/// <summary>
		/// Obtains a dataset with the last completed upgrade actions.
		/// <para></para>
		/// <list type="bullet">
		///     <item><term>"Results"</term>, the DataTable with the pending upgrades.</item>
		///     <item><term>"Count"</term>, the DataTable with the amount of upgrades without filter.</item>
		///     <item><term>"FilterCount"</term>, the DataTable with the amount of upgrades with filter.</item>
		/// </list>
		/// </summary>
		/// <param name="page">the number of page starting in 0.</param>
		/// <param name="pageSize">the page size, how many rows to include in each page.</param>
		/// <param name="filter">the filter to search.</param>
		/// <param name="orderBy">the enum to order by.</param>
		/// <param name="orderAscending">true to order ascending, false to order descending.</param>
		/// <returns>the DataSet with the results.</returns>
		public DataSet GetCompleted(int page, int pageSize, string filter, UpgradeActionCompletedOrderby orderBy, bool orderAscending)
		{
			// Set the sql statement
			string sql = @"
                SELECT
                    Practices.PracticeId AS PracticeId,
                    Practices.MembershipUserName AS PracticeName,
                    IFNULL(Versions.Name, 'None') AS VersionName,
                    UpgradeActions.Id AS UpgradeActionId,
                    ?actionDescription AS ActionDescription,
                    ?actionDate AS ActionDate
                    
                FROM {PracticesPrefix}UpgradeActions
                    INNER JOIN {PracticesPrefix}Practices AS Practices ON (UpgradeActions.PracticeId = Practices.PracticeId)
                    LEFT  JOIN {PracticesPrefix}PracticesVersions AS PracticesVersions ON (Practices.PracticeId = PracticesVersions.PracticeId)
                    LEFT  JOIN {PracticesPrefix}Versions AS Versions ON (PracticesVersions.VersionId = Versions.Id)
                    LEFT  JOIN {PracticesPrefix}Programs AS Programs ON (PracticesVersions.ProgramId = Programs.Id)
                WHERE (Practices.MembershipUserName LIKE ?filter OR Versions.Name LIKE ?filter OR UpgradeActions.ErrorMessage LIKE ?filter)
                    AND UpgradeActions.Id = UpgradeActions.OriginalId
                    AND (UpgradeActions.Completed OR UpgradeActions.Canceled)
                    AND IFNULL(Programs.Name, 'JaltaLio') = 'JaltaLio'
                ORDER BY 
                    ?orderby ?orderbyAsc
                LIMIT ?limitOffset, ?limitCount
                ";

			var parameters = new Dictionary<string, object>
			{
				{ "?filter", "%" + filter + "%" }
			};

			// The page number is zero-based, so page 2 with 25 rows per page gives LIMIT 50, 25.
			int limitOffset = page * pageSize;
			int limitCount = pageSize;

			string orderByField = "Practices.MembershipUserName";
			string orderbyAsc = orderAscending ? "ASC" : "DESC";

			switch (orderBy)
			{
				// Sorts by the date of the final state: the error date first, then the cancel
				// date, then the completion date.
				case UpgradeActionCompletedOrderby.ActionDate: orderByField = "IF(UpgradeActions.Error, UpgradeActions.ErrorDate, IF(UpgradeActions.Canceled, UpgradeActions.CanceledDate, UpgradeActions.CompletedDate))"; break;
				case UpgradeActionCompletedOrderby.PracticeName: orderByField = "Practices.MembershipUserName"; break;
				case UpgradeActionCompletedOrderby.Version: orderByField = "Versions.Name"; break;
				case UpgradeActionCompletedOrderby.Action: orderByField = "UpgradeActions.Action"; break;
			}

			// Limit, order and column expressions are spliced into the text, so only ints and
			// fixed strings from this method go here. The filter stays a bound parameter.
			sql = sql.Replace("?limitOffset", limitOffset.ToString());
			sql = sql.Replace("?limitCount", limitCount.ToString());
			// "?orderbyAsc" must be replaced before "?orderby". "?orderby" is a prefix of
			// "?orderbyAsc", so replacing it first would leave a stray "Asc" in the SQL.
			sql = sql.Replace("?orderbyAsc", orderbyAsc);
			sql = sql.Replace("?orderby", orderByField);
			sql = sql.Replace("?actionDescription", this.GetActionDescriptionQuery());
			sql = sql.Replace("?actionDate", this.GetActionDateQuery());

			// Get the DataTable
			DataTable result = Client.GetDataTable(sql, parameters);

			// Create dataset
			DataSet results = new DataSet();
			results.AddDataTables(result, "Results"); // Dataset Table [0]
			results.AddDataTables(this.GetCompletedCount(), "Count"); // Dataset Table [1]
			results.AddDataTables(this.GetCompletedCount(filter), "FilterCount"); // Dataset Table [2]

			return results;
		}

		/// <summary>
		/// Obtains the amount of completed upgrade actions.
		/// </summary>
		/// <param name="filter">the filter to search.</param>
		/// <returns>the amount of completed upgrade actions.</returns>
		public int GetCompletedCount(string filter = "")
		{
			// Set the sql statement
			string sql = @"
                SELECT COUNT(*)
                FROM {PracticesPrefix}UpgradeActions
                    INNER JOIN {PracticesPrefix}Practices AS Practices ON (UpgradeActions.PracticeId = Practices.PracticeId)
                    LEFT  JOIN {PracticesPrefix}PracticesVersions AS PracticesVersions ON (Practices.PracticeId = PracticesVersions.PracticeId)
                    LEFT  JOIN {PracticesPrefix}Versions AS Versions ON (PracticesVersions.VersionId = Versions.Id)
                    LEFT  JOIN {PracticesPrefix}Programs AS Programs ON (PracticesVersions.ProgramId = Programs.Id)
                WHERE (Practices.MembershipUserName LIKE ?filter OR Versions.Name LIKE ?filter OR UpgradeActions.ErrorMessage LIKE ?filter)
                    AND UpgradeActions.Id = UpgradeActions.OriginalId
                    AND (UpgradeActions.Completed OR UpgradeActions.Canceled)
                    AND IFNULL(Programs.Name, 'JaltaLio') = 'JaltaLio'
                ";

			var parameters = new Dictionary<string, object>
			{
				{ "?filter", "%" + filter + "%" }
			};

			// Get the count
			return Client.GetValue<int>(sql, parameters);
		}

		/// <summary>
		/// Obtains DataTable with pending upgrade actions.
		/// </summary>
		/// <returns>The DataTable with pending upgrade actions.</returns>
		public DataSet GetPending()
		{
			// Set the sql statement
			string sql = @"
                SELECT UpgradeActions.Id, 
	                IFNULL(DBClusters.ConnectionStringParam, '') AS ConnectionStringParamSource, 
	                IFNULL(DBClusters.ReadOnlyConnectionStringParam, '') AS ReadOnlyConnectionStringParamSource, 
	                IFNULL(DBClustersAction.ConnectionStringParam, '') AS ConnectionStringParamTarget, 
	                IFNULL(DBClustersAction.ReadOnlyConnectionStringParam, '') AS ReadOnlyConnectionStringParamTarget, 
	                IFNULL(DBClustersFrom.ConnectionStringParam, '') AS ConnectionStringParamPractice, 
	                IFNULL(DBClustersFrom.ReadOnlyConnectionStringParam, '') AS ReadOnlyConnectionStringParamPractice,
                    Action
                FROM {PracticesPrefix}UpgradeActions
                    INNER JOIN {PracticesPrefix}Practices ON (UpgradeActions.PracticeId = Practices.PracticeId)
					LEFT JOIN {PracticesPrefix}DBClusters ON (Practices.DBClusterId = DBClusters.Id)
					LEFT JOIN {PracticesPrefix}DBClusters AS DBClustersAction ON (UpgradeActions.DBClusterId = DBClustersAction.Id)
                    LEFT JOIN {PracticesPrefix}Practices AS PracticeFrom ON (UpgradeActions.Practice = PracticeFrom.MembershipUserName)
                    LEFT JOIN {PracticesPrefix}DBClusters AS DBClustersFrom ON (PracticeFrom.DBClusterId = DBClustersFrom.Id)
                WHERE UpgradeActions.Id = UpgradeActions.OriginalId
                    AND UpgradeActions.ScheduleDate < CONVERT_TZ(UTC_TIMESTAMP(), 'SYSTEM', Practices.TimeZone)
                    AND NOT UpgradeActions.Started
                    AND NOT UpgradeActions.Completed
                    AND NOT UpgradeActions.Canceled;
                ";


			return Client.GetDataSet(sql);
		}

		/// <summary>
		/// Obtains a dataset with the pending upgrade actions.
		/// <para></para>
		/// <list type="bullet">
		///     <item><term>"Results"</term>, the DataTable with the pending upgrades.</item>
		///     <item><term>"Count"</term>, the DataTable with the amount of upgrades without filter.</item>
		///     <item><term>"FilterCount"</term>, the DataTable with the amount of upgrades with filter.</item>
		/// </list>
		/// </summary>
		/// <param name="page">the number of page starting in 0.</param>
		/// <param name="pageSize">the page size, how many rows to include in each page.</param>
		/// <param name="filter">the filter to search.</param>
		/// <param name="orderBy">the enum to order by.</param>
		/// <param name="orderAscending">true to order ascending, false to order descending.</param>
		/// <returns>the DataSet with the results.</returns>
		public DataSet GetPending(int page, int pageSize, string filter, UpgradeActionPendingOrderby orderBy, bool orderAscending)
		{
			// Set the sql statement
			string sql = @"
                SELECT
                    Practices.PracticeId AS PracticeId,
                    Practices.MembershipUserName AS PracticeName,
                    IFNULL(Versions.Name, 'None') AS VersionName,
                    UpgradeActions.Id AS UpgradeActionId,
                    ?actionDescription AS ActionDescription,
                    ?actionDate AS ActionDate,
                    UpgradeActions.Started,
                    UpgradeActions.Error
                    
                FROM {PracticesPrefix}UpgradeActions
                    INNER JOIN {PracticesPrefix}Practices AS Practices ON (UpgradeActions.PracticeId = Practices.PracticeId)
                    LEFT  JOIN {PracticesPrefix}PracticesVersions AS PracticesVersions ON (Practices.PracticeId = PracticesVersions.PracticeId)
                    LEFT  JOIN {PracticesPrefix}Versions AS Versions ON (PracticesVersions.VersionId = Versions.Id)
                    LEFT  JOIN {PracticesPrefix}Programs AS Programs ON (PracticesVersions.ProgramId = Programs.Id)
                WHERE (Practices.MembershipUserName LIKE ?filter OR Versions.Name LIKE ?filter OR UpgradeActions.ErrorMessage LIKE ?filter)
                    AND UpgradeActions.Id = UpgradeActions.OriginalId
                    AND NOT UpgradeActions.Completed 
                    AND NOT UpgradeActions.Canceled
                    AND IFNULL(Programs.Name, 'JaltaLio') = 'JaltaLio'
                ORDER BY 
                    ?orderby ?orderbyAsc
                LIMIT ?limitOffset, ?limitCount
                ";

			var parameters = new Dictionary<string, object>
			{
				{ "?filter", "%" + filter + "%" }
			};

			// The page number is zero-based, so page 2 with 25 rows per page gives LIMIT 50, 25.
			int limitOffset = page * pageSize;
			int limitCount = pageSize;

			string orderByField = "Practices.MembershipUserName";
			string orderbyAsc = orderAscending ? "ASC" : "DESC";

			switch (orderBy)
			{
				case UpgradeActionPendingOrderby.PracticeName: orderByField = "Practices.MembershipUserName"; break;
				case UpgradeActionPendingOrderby.Version: orderByField = "Versions.Name"; break;
				case UpgradeActionPendingOrderby.Action: orderByField = "UpgradeActions.Action"; break;
				// Sorts by the most relevant date for an open action: the error date, then the
				// start date, then the scheduled date.
				case UpgradeActionPendingOrderby.ActionDate: orderByField = "IF(UpgradeActions.Error, UpgradeActions.ErrorDate, IF(UpgradeActions.Started, UpgradeActions.StartedDate, UpgradeActions.ScheduleDate))"; break;
			}

			sql = sql.Replace("?limitOffset", limitOffset.ToString());
			sql = sql.Replace("?limitCount", limitCount.ToString());
			// "?orderbyAsc" must be replaced before "?orderby". "?orderby" is a prefix of
			// "?orderbyAsc", so replacing it first would leave a stray "Asc" in the SQL.
			sql = sql.Replace("?orderbyAsc", orderbyAsc);
			sql = sql.Replace("?orderby", orderByField);
			sql = sql.Replace("?actionDescription", this.GetActionDescriptionQuery());
			sql = sql.Replace("?actionDate", this.GetActionDateQuery());

			// Get the DataTable
			DataTable result = Client.GetDataTable(sql, parameters);

			// Create dataset
			DataSet results = new DataSet();
			results.AddDataTables(result, "Results"); // Dataset Table [0]
			results.AddDataTables(this.GetPendingCount(), "Count"); // Dataset Table [1]
			results.AddDataTables(this.GetPendingCount(filter), "FilterCount"); // Dataset Table [2]

			return results;
		}

		/// <summary>
		/// Obtains the amount of pending upgrade actions.
		/// </summary>
		/// <param name="filter">the filter to search.</param>
		/// <returns>the amount of pending upgrade actions.</returns>
		public int GetPendingCount(string filter = "")
		{
			// Set the sql statement
			string sql = @"
                SELECT COUNT(*)
                FROM {PracticesPrefix}UpgradeActions
                    INNER JOIN {PracticesPrefix}Practices AS Practices ON (UpgradeActions.PracticeId = Practices.PracticeId)
                    LEFT  JOIN {PracticesPrefix}PracticesVersions AS PracticesVersions ON (Practices.PracticeId = PracticesVersions.PracticeId)
                    LEFT  JOIN {PracticesPrefix}Versions AS Versions ON (PracticesVersions.VersionId = Versions.Id)
                    LEFT  JOIN {PracticesPrefix}Programs AS Programs ON (PracticesVersions.ProgramId = Programs.Id)
                WHERE (Practices.MembershipUserName LIKE ?filter OR Versions.Name LIKE ?filter OR UpgradeActions.ErrorMessage LIKE ?filter)
                    AND UpgradeActions.Id = UpgradeActions.OriginalId
                    AND NOT UpgradeActions.Completed 
                    AND NOT UpgradeActions.Canceled
                    AND IFNULL(Programs.Name, 'JaltaLio') = 'JaltaLio'
                ";

			var parameters = new Dictionary<string, object>
			{
				{ "?filter", "%" + filter + "%" }
			};

			// Get the count
			return Client.GetValue<int>(sql, parameters);
		}

		/// <summary>
		/// Gets the DataTable with pending upgrade actions of the practice.
		/// </summary>
		/// <param name="practice">the practice to retrieve actions.</param>
		/// <returns>the DataTable with pending upgrade actions of the practice.</returns>
		public DataTable GetPendingByMembershipUserName(string practice)
		{
			int intPracticeId = Client.Practices.GetIdByMembershipUserName(practice);

			// Set the sql statement
			string sql = @"
                SELECT *
                FROM {PracticesPrefix}UpgradeActions 
                WHERE PracticeId = ?PracticeId
                    AND Id = OriginalId
                    AND NOT Completed
                    AND NOT Canceled
                ";

			var parameters = new Dictionary<string, object>
			{
				{ "?PracticeId", intPracticeId }
			};

			// Get the DataTable
			return Client.GetDataTable(sql, parameters);
		}

		/// <summary>
		/// Gets the DataRow with the pending upgrade action of the practice.
		/// </summary>
		/// <returns>the DataRow with the pending upgrade action of the practice.</returns>
		public DataRow GetPendingByMembershipUserName()
		{
			// Get id of the practice
			int intPracticeId = Client.Practices.GetIdByMembershipUserName(Client.LoggedPracticeMembershipUserName);

			// Set the sql statement
			string sql = @"
                SELECT UpgradeActions.Id, UpgradeActions.ScheduleDate, UpgradeActions.Version, NOW() AS CurrentDate
                FROM {PracticesPrefix}UpgradeActions
                WHERE UpgradeActions.Id = UpgradeActions.OriginalId
                    AND NOT UpgradeActions.Started
                    AND NOT UpgradeActions.Completed
                    AND NOT UpgradeActions.Canceled
                    AND UpgradeActions.PracticeId = ?PracticeId;
                ";

			var parameters = new Dictionary<string, object>
			{
				{ "?PracticeId", intPracticeId }
			};

			// Get the DataRow
			return Client.GetDataRow(sql, parameters);
		}


		/// <summary>
		/// Gets the DataRow with the started upgrade action of the practice.
		/// </summary>
		/// <returns>the DataRow with the started upgrade action of the practice.</returns>
		public DataRow GetStartedByMembershipUserName()
		{
			// Get id of the practice
			int intPracticeId = Client.Practices.GetIdByMembershipUserName(Client.LoggedPracticeMembershipUserName);

			// Set the sql statement
			string sql = @"
                SELECT UpgradeActions.Id, UpgradeActions.ScheduleDate
                FROM {PracticesPrefix}UpgradeActions
                    INNER JOIN {PracticesPrefix}Practices ON (UpgradeActions.PracticeId = Practices.PracticeId)
                WHERE UpgradeActions.Id = UpgradeActions.OriginalId
                    AND UpgradeActions.Started
                    AND NOT UpgradeActions.Completed
                    AND NOT UpgradeActions.Canceled
                    AND Practices.PracticeId = ?PracticeId;
                ";

			var parameters = new Dictionary<string, object>
			{
				{ "?PracticeId", intPracticeId }
			};

			// Get the DataRow
			return Client.GetDataRow(sql, parameters);
		}

		/// <summary>
		/// Gets the DataRow with the pending and started upgrade actions of the practice.
		/// </summary>
		/// <returns>the DataRow with the pending and started upgrade actions of the practice.</returns>
		public DataRow GetPendingAndStartedByMembershipUserName()
		{
			int nPendingId = 0, nStartedId = 0;
			// With no pending action, PendingScheduleDate is the current time and PendingId stays
			// 0. Callers should test the id, not the date.
			DateTime dtPendingScheduleDate = System.DateTime.Now;

            // Get pending
            DataRow rowPending = Client.UpgradeActions.GetPendingByMembershipUserName();
			if (rowPending != null)
			{
				nPendingId = Convert.ToInt32(rowPending["Id"]);
				dtPendingScheduleDate = Convert.ToDateTime(rowPending["ScheduleDate"]);
            }

            // Get started
            DataRow rowStarted = Client.UpgradeActions.GetStartedByMembershipUserName();
			if (rowStarted != null)
			{
				nStartedId = Convert.ToInt32(rowStarted["Id"]);
            }

			return (new { PendingId = nPendingId, StartedId = nStartedId, PendingScheduleDate = dtPendingScheduleDate }).ToDataRow();
		}

        /// <summary>
        /// Gets the DataRow by id.
        /// </summary>
        /// <param name="nId">the id.</param>
        /// <returns>the DataRow queried.</returns>
        public DataRow GetById(int nId)
		{
			// Set the sql statement
			string sql = @"SELECT * FROM {PracticesPrefix}UpgradeActions WHERE UpgradeActions.Id = ?id";

			var parameters = new Dictionary<string, object>
			{
				{ "?id", nId }
			};

			// Get the DataRow
			return Client.GetDataRow(sql, parameters);
		}

		/// <summary>
		/// Gets the DataSet by id.
		/// </summary>
		/// <returns>the DataSet queried.</returns>
		public DataSet GetDetailById(int nId)
		{
			// Set the sql statement
			string sql = @"
                SELECT
                    UpgradeActions.Id AS UpgradeActionId,
                    Practices.MembershipUserName AS PracticeName,
                    IFNULL(Versions.Name, 'None') AS VersionName,
                    UpgradeActions.Action,
                    ?actionDescription AS ActionDescription,
                    UpgradeActions.ScheduleDate,
                    UpgradeActions.Started,
                    UpgradeActions.StartedDate,
                    UpgradeActions.StatusProgress,
                    UpgradeActions.StatusMessage,
                    UpgradeActions.Completed,
                    UpgradeActions.CompletedDate,
                    UpgradeActions.Error,
                    UpgradeActions.ErrorDate,
                    UpgradeActions.ErrorMessage,
                    UpgradeActions.Canceled,
                    UpgradeActions.CanceledDate
                FROM {PracticesPrefix}UpgradeActions
                    INNER JOIN {PracticesPrefix}Practices AS Practices ON (UpgradeActions.PracticeId = Practices.PracticeId)
                    LEFT  JOIN {PracticesPrefix}PracticesVersions AS PracticesVersions ON (Practices.PracticeId = PracticesVersions.PracticeId)
                    LEFT  JOIN {PracticesPrefix}Versions AS Versions ON (PracticesVersions.VersionId = Versions.Id)
                    LEFT  JOIN {PracticesPrefix}Programs AS Programs ON (PracticesVersions.ProgramId = Programs.Id)
                WHERE UpgradeActions.Id = ?id
                    AND UpgradeActions.Id = UpgradeActions.OriginalId
                    AND IFNULL(Programs.Name, 'JaltaLio') = 'JaltaLio';

                SELECT
                    UpgradeActions.Id AS UpgradeActionId,
                    UpgradeActions.ModifiedDate,
                    UpgradeActions.ModifiedUserName,
                    UpgradeActions.StatusProgress,
                    UpgradeActions.StatusMessage
                FROM {PracticesPrefix}UpgradeActions
                WHERE UpgradeActions.OriginalId = ?id
                    AND UpgradeActions.Id != UpgradeActions.OriginalId
                ORDER BY UpgradeActions.Id DESC;
                ";

			sql = sql.Replace("?actionDescription", this.GetActionDescriptionQuery());

			var parameters = new Dictionary<string, object>
			{
				{ "?id", nId }
			};

			return Client.GetDataSet(sql, parameters);
		}

		/// <summary>
		/// Obtains the query to get the action description (MySql only).
		/// </summary>
		/// <returns>the query to get the action description.</returns>
		public string GetActionDescriptionQuery()
		{
			string actionDescription = @"
                CASE
                    WHEN UpgradeActions.Error THEN
                        CASE UpgradeActions.Action
                            WHEN 1 THEN CONCAT('Restoring from BaseDatabase ', UpgradeActions.BaseDatabase, ' failed: ', UpgradeActions.ErrorMessage)
                            WHEN 2 THEN CONCAT('Restoring from Storage ', UpgradeActions.StoragePath, ' failed: ', UpgradeActions.ErrorMessage)
                            WHEN 3 THEN CONCAT('Restoring from Practice ', UpgradeActions.Practice, ' failed: ', UpgradeActions.ErrorMessage)
                            WHEN 4 THEN CONCAT('Backing up to Storage ', UpgradeActions.StoragePath, ' failed: ', UpgradeActions.ErrorMessage)
                            WHEN 5 THEN CONCAT('Upgrading to ', UpgradeActions.Version, ' failed: ', UpgradeActions.ErrorMessage)
                            WHEN 6 THEN CONCAT('Upgrading to ', UpgradeActions.Version, ' failed: ', UpgradeActions.ErrorMessage)
                            WHEN 7 THEN CONCAT('Switching to Cluster ', IF(UpgradeActions.DBClusterId = 0, 'Main', UpgradeActions.DBClusterId), ' failed: ', UpgradeActions.ErrorMessage) 
                        END
                    WHEN UpgradeActions.Canceled THEN
                        CASE UpgradeActions.Action
                            WHEN 1 THEN CONCAT('Restoring from BaseDatabase ', UpgradeActions.BaseDatabase,' canceled')
                            WHEN 2 THEN CONCAT('Restoring from Storage ', UpgradeActions.StoragePath, ' canceled')
                            WHEN 3 THEN CONCAT('Restoring from Practice ', UpgradeActions.Practice, ' canceled')
                            WHEN 4 THEN CONCAT('Backing up to Storage ', UpgradeActions.StoragePath, ' canceled')
                            WHEN 5 THEN CONCAT('Upgrading to ', UpgradeActions.Version, ' canceled')
                            WHEN 6 THEN CONCAT('Upgrading to ', UpgradeActions.Version, ' canceled')
                            WHEN 7 THEN CONCAT('Switching to Cluster ', IF(UpgradeActions.DBClusterId = 0, 'Main', UpgradeActions.DBClusterId), ' canceled')
                        END
                    WHEN UpgradeActions.Completed THEN
                        CASE UpgradeActions.Action
                            WHEN 1 THEN CONCAT('Restoring from BaseDatabase ', UpgradeActions.BaseDatabase, ' completed')
                            WHEN 2 THEN CONCAT('Restoring from Storage ', UpgradeActions.StoragePath, ' completed')
                            WHEN 3 THEN CONCAT('Restoring from Practice ', UpgradeActions.Practice, ' completed')
                            WHEN 4 THEN CONCAT('Backing up to Storage ', UpgradeActions.StoragePath, ' completed')
                            WHEN 5 THEN CONCAT('Upgrading to ', UpgradeActions.Version, ' completed')
                            WHEN 6 THEN CONCAT('Upgrading to ', UpgradeActions.Version, ' completed')
                            WHEN 7 THEN CONCAT('Switching to cluster ', IF(UpgradeActions.DBClusterId = 0, 'Main', UpgradeActions.DBClusterId), ' completed')
                        END
                    WHEN UpgradeActions.Started THEN
                        CASE UpgradeActions.Action
                            WHEN 1 THEN CONCAT('Restoring from BaseDatabase ', UpgradeActions.BaseDatabase, ': ', UpgradeActions.StatusProgress, '% ', UpgradeActions.StatusMessage)
                            WHEN 2 THEN CONCAT('Restoring from Storage ', UpgradeActions.StoragePath, ': ', UpgradeActions.StatusProgress, '% ', UpgradeActions.StatusMessage)
                            WHEN 3 THEN CONCAT('Restoring from Practice ', UpgradeActions.Practice, ': ', UpgradeActions.StatusProgress, '% ', UpgradeActions.StatusMessage)
                            WHEN 4 THEN CONCAT('Backing up to Storage ', UpgradeActions.StoragePath, ': ', UpgradeActions.StatusProgress, '% ', UpgradeActions.StatusMessage)
                            WHEN 5 THEN CONCAT('Upgrading to ', UpgradeActions.Version, ': ', UpgradeActions.StatusProgress, '% ', UpgradeActions.StatusMessage)
                            WHEN 6 THEN CONCAT('Upgrading to ', UpgradeActions.Version, ': ', UpgradeActions.StatusProgress, '% ', UpgradeActions.StatusMessage)
                            WHEN 7 THEN CONCAT('Switching to cluster ', IF(UpgradeActions.DBClusterId = 0, 'Main', UpgradeActions.DBClusterId), ': ', UpgradeActions.StatusProgress, '% ', UpgradeActions.StatusMessage)
                        END
                    ELSE
                        CASE UpgradeActions.Action
                            WHEN 1 THEN CONCAT('Restore from BaseDatabase ', UpgradeActions.BaseDatabase)
                            WHEN 2 THEN CONCAT('Restore from Storage ', UpgradeActions.StoragePath)
                            WHEN 3 THEN CONCAT('Restore from Practice ', UpgradeActions.Practice)
                            WHEN 4 THEN CONCAT('Backup to Storage ', UpgradeActions.StoragePath)
                            WHEN 5 THEN CONCAT('Upgrade to ', UpgradeActions.Version)
                            WHEN 6 THEN CONCAT('Upgrade to ', UpgradeActions.Version, ' on ', UpgradeActions.ScheduleDate)
                            WHEN 7 THEN CONCAT('Switch to Cluster ', IF(UpgradeActions.DBClusterId = 0, 'Main', UpgradeActions.DBClusterId), IF(YEAR(UpgradeActions.ScheduleDate) > 1900, CONCAT(' on ', UpgradeActions.ScheduleDate), ''))
                        END
                END";
			return actionDescription;
		}

		/// <summary>
		/// Obtains the query to get the action date (MySql only).
		/// </summary>
		/// <returns>the query to get the action date.</returns>
		public string GetActionDateQuery()
		{
			string actionDate = @"
                CASE
                    WHEN UpgradeActions.Error THEN UpgradeActions.ErrorDate
                    WHEN UpgradeActions.Canceled THEN UpgradeActions.CanceledDate
                    WHEN UpgradeActions.Completed THEN UpgradeActions.CompletedDate
                    WHEN UpgradeActions.Started THEN UpgradeActions.StartedDate
                    WHEN UpgradeActions.Action = 6 THEN UpgradeActions.ScheduleDate
                    WHEN UpgradeActions.Action = 7 AND YEAR(UpgradeActions.ScheduleDate) > 1900 THEN UpgradeActions.ScheduleDate
                    ELSE UpgradeActions.ModifiedDate
                END";
			return actionDate;
		}

		/// <summary>
		/// Inserts a row in the table (restore from base database).
		/// </summary>
		/// <param name="practice">the practice name.</param>
		/// <param name="strBaseDatabaseName">the name of base database.</param>
		/// <param name="bKeepThirdPartyIds">the flag indicating if it should keep 3rd party IDs.</param>
		/// <param name="strUsername">the user name modifying the row.</param>
		/// <param name="nDBClusterId">the database cluster id.</param>
		/// <returns>the number of rows inserted (0 if not).</returns>
		public int InsertRestoreFromBaseBatabase(string practice, string strBaseDatabaseName, bool bKeepThirdPartyIds, string strUsername, int nDBClusterId)
		{
			int intRows = 0;
			DataTable dtActions = this.GetPendingByMembershipUserName(practice);

			// A new action is inserted only when the practice has no open action, meaning one
			// neither completed nor canceled. This keeps at most one open action per practice.
			if((dtActions != null) && (dtActions.Rows.Count == 0))
			{ 
				// Get id of the practice
				int intPracticeId = Client.Practices.GetIdByMembershipUserName(practice);

				string sql = "INSERT INTO {PracticesPrefix}UpgradeActions (PracticeId, Action, BaseDatabase, KeepThirdPartyIds, DBClusterId) values (?practiceId, ?action, ?baseDatabase, ?keepThirdPartyIds, ?DBCLusterId)";

				var parameters = new Dictionary<string, object>
				{
					{ "?practiceId", intPracticeId },
					{ "?action", UpgradeActionTypes.RestoreFromBaseDatabase },
					{ "?baseDatabase", strBaseDatabaseName },
					{ "?keepThirdPartyIds", bKeepThirdPartyIds },
					{ "?DBCLusterId", nDBClusterId }
				};

				// Execute
				intRows = Client.Execute(sql, parameters);

				// Update results (original doesn't have the username)
				Updated(intRows, strUsername);
			}

			return intRows;
		}

		/// <summary>
		/// Inserts a row in the table (restore from storage).
		/// </summary>
		/// <param name="practice">the practice name.</param>
		/// <param name="strStoragePath">the storage path.</param>
		/// <param name="bKeepThirdPartyIds">the flag indicating if it should keep 3rd party IDs.</param>
		/// <param name="strUsername">the user name modifying the row.</param>
		/// <param name="nDBClusterId">the database cluster id.</param>
		/// <returns>the number of rows inserted (0 if not).</returns>
		public int InsertRestoreFromStorage(string practice, string strStoragePath, bool bKeepThirdPartyIds, string strUsername, int nDBClusterId)
		{
			int intRows = 0;
			DataTable dtActions = this.GetPendingByMembershipUserName(practice);

			if ((dtActions != null) && (dtActions.Rows.Count == 0))
			{ 
				// Get id of the practice
				int intPracticeId = Client.Practices.GetIdByMembershipUserName(practice);

				string sql = "INSERT INTO {PracticesPrefix}UpgradeActions (PracticeId, Action, StoragePath, KeepThirdPartyIds, DBClusterId) values (?practiceId, ?action, ?storagePath, ?keepThirdPartyIds, ?DBCLusterId)";

				var parameters = new Dictionary<string, object>
				{
					{ "?practiceId", intPracticeId },
					{ "?action", UpgradeActionTypes.RestoreFromStorage },
					{ "?storagePath", strStoragePath },
					{ "?keepThirdPartyIds", bKeepThirdPartyIds },
					{ "?DBCLusterId", nDBClusterId }
				};

				// Execute
				intRows = Client.Execute(sql, parameters);

				// Update results (original doesn't have the username)
				Updated(intRows, strUsername);
			}

			return intRows;
		}

		/// <summary>
		/// Inserts a row in the table (restore from practice database).
		/// </summary>
		/// <param name="practice">the practice name.</param>
		/// <param name="strPracticeName">the database name of the practice.</param>
		/// <param name="bKeepThirdPartyIds">the flag indicating if it should keep 3rd party IDs.</param>
		/// <param name="strUsername">the user name modifying the row.</param>
		/// <param name="nDBClusterId">the database cluster id.</param>
		/// <returns>the number of rows inserted (0 if not).</returns>
		public int InsertRestoreFromPractice(string practice, string strPracticeName, bool bKeepThirdPartyIds, string strUsername, int nDBClusterId)
		{
			int intRows = 0;
			DataTable dtActions = this.GetPendingByMembershipUserName(practice);

			if ((dtActions != null) && (dtActions.Rows.Count == 0))
			{ 
				// Get id of the practice
				int intPracticeId = Client.Practices.GetIdByMembershipUserName(practice);

				string sql = "INSERT INTO {PracticesPrefix}UpgradeActions (PracticeId, Action, Practice, KeepThirdPartyIds, DBClusterId) values (?practiceId, ?action, ?practice, ?keepThirdPartyIds, ?DBCLusterId)";

				var parameters = new Dictionary<string, object>
				{
					{ "?practiceId", intPracticeId },
					{ "?action", UpgradeActionTypes.RestoreFromPractice },
					{ "?practice", strPracticeName },
					{ "?keepThirdPartyIds", bKeepThirdPartyIds },
					{ "?DBCLusterId", nDBClusterId }
				};

				// Execute
				intRows = Client.Execute(sql, parameters);

				// Update results (original doesn't have the username)
				Updated(intRows, strUsername);
			}

			return intRows;
		}

		/// <summary>
		/// Inserts a row in the table (switch database cluster).
		/// </summary>
		/// <param name="practices">the practices name.</param>
		/// <param name="bKeepThirdPartyIds">the flag indicating if it should keep 3rd party IDs.</param>
		/// <param name="strUsername">the user name modifying the row.</param>
		/// <param name="nDBClusterId">the database cluster id.</param>
		/// <returns>the number of rows inserted (0 if not).</returns>
		public int InsertSwitchDatabaseCluster(string[] practices, bool bKeepThirdPartyIds, string strUsername, int nDBClusterId)
		{
			if ((practices != null) && (practices.Length > 0))
			{
				foreach (var item in practices)
				{
					this.InsertSwitchDatabaseCluster(item, bKeepThirdPartyIds, strUsername, nDBClusterId);
				}
			}
			// Returns the number of practices requested, not the number of rows inserted.
			// Practices skipped by the open-action guard still count.
			return (practices != null) ? practices.Length : 0;
		}

		/// <summary>
		/// Inserts a row in the table (switch database cluster).
		/// </summary>
		/// <param name="practice">the practice name.</param>
		/// <param name="bKeepThirdPartyIds">the flag indicating if it should keep 3rd party IDs.</param>
		/// <param name="strUsername">the user name modifying the row.</param>
		/// <param name="nDBClusterId">the database cluster id.</param>
		/// <returns>the number of rows inserted (0 if not).</returns>
		public int InsertSwitchDatabaseCluster(string practice, bool bKeepThirdPartyIds, string strUsername, int nDBClusterId)
		{
			int intRows = 0;
			DataTable dtActions = this.GetPendingByMembershipUserName(practice);

			if ((dtActions != null) && (dtActions.Rows.Count == 0))
			{ 
				// Get id of the practice
				int intPracticeId = Client.Practices.GetIdByMembershipUserName(practice);

				// Get time zone of the practice
				string strTimeZone = Client.Practices.GetTimeZoneByMembershipUserName(practice);

				// Schedules the action 8 minutes after now, converted to the practice's time zone.
				// This matches the zone conversion in GetPending.
				string sql = "INSERT INTO {PracticesPrefix}UpgradeActions (PracticeId, Action, KeepThirdPartyIds, ScheduleDate, DBClusterId, Version) values (?practiceId, ?action, ?keepThirdPartyIds, CONVERT_TZ(DATE_ADD(UTC_TIMESTAMP(), INTERVAL 8 MINUTE), 'SYSTEM', ?timeZone), ?DBCLusterId, ?Version)";

				var parameters = new Dictionary<string, object>
				{
					{ "?practiceId", intPracticeId },
					{ "?action", UpgradeActionTypes.SwitchDatabaseCluster },
					{ "?keepThirdPartyIds", bKeepThirdPartyIds },
					{ "?timeZone", strTimeZone },
					{ "?DBCLusterId", nDBClusterId },
					{ "?Version", "99.99.999.99" }
				};

				// Execute
				intRows = Client.Execute(sql, parameters);

				// Update results (original doesn't have the username)
				Updated(intRows, strUsername);
			}

			return intRows;
		}

		/// <summary>
		/// Inserts a row in the table (switch database cluster).
		/// </summary>
		/// <param name="practices">the practices name.</param>
		/// <param name="bKeepThirdPartyIds">the flag indicating if it should keep 3rd party IDs.</param>
		/// <param name="strUsername">the user name modifying the row.</param>
		/// <param name="nDBClusterId">the database cluster id.</param>
		/// <param name="dtScheduleDate">the upgrade scheduled date.</param>
		/// <returns>the number of rows inserted (0 if not).</returns>
		public int InsertScheduledSwitchDatabaseCluster(string[] practices, bool bKeepThirdPartyIds, string strUsername, int nDBClusterId, DateTime dtScheduleDate)
		{
			if ((practices != null) && (practices.Length > 0))
			{
				foreach (var item in practices)
				{
					this.InsertScheduledSwitchDatabaseCluster(item, bKeepThirdPartyIds, strUsername, nDBClusterId, dtScheduleDate);
				}
			}
			return (practices != null) ? practices.Length : 0;
		}

		/// <summary>
		/// Inserts a row in the table (switch database cluster).
		/// </summary>
		/// <param name="practice">the practice name.</param>
		/// <param name="bKeepThirdPartyIds">the flag indicating if it should keep 3rd party IDs.</param>
		/// <param name="strUsername">the user name modifying the row.</param>
		/// <param name="nDBClusterId">the database cluster id.</param>
		/// <param name="dtScheduleDate">the upgrade scheduled date.</param>
		/// <returns>the number of rows inserted (0 if not).</returns>
		public int InsertScheduledSwitchDatabaseCluster(string practice, bool bKeepThirdPartyIds, string strUsername, int nDBClusterId, DateTime dtScheduleDate)
		{
			int intRows = 0;
			DataTable dtActions = this.GetPendingByMembershipUserName(practice);

			if ((dtActions != null) && (dtActions.Rows.Count == 0))
			{ 
				// Get id of the practice
				int intPracticeId = Client.Practices.GetIdByMembershipUserName(practice);

				string sql = "INSERT INTO {PracticesPrefix}UpgradeActions (PracticeId, Action, KeepThirdPartyIds, DBClusterId, ScheduleDate, Version) values (?practiceId, ?action, ?keepThirdPartyIds, ?DBCLusterId, ?scheduleDate, ?Version)";

				var parameters = new Dictionary<string, object>
				{
					{ "?practiceId", intPracticeId },
					{ "?action", UpgradeActionTypes.SwitchDatabaseCluster },
					{ "?keepThirdPartyIds", bKeepThirdPartyIds },
					{ "?DBCLusterId", nDBClusterId },
					{ "?scheduleDate", dtScheduleDate },
					{ "?Version", "99.99.999.99" }
				};

				// Execute
				intRows = Client.Execute(sql, parameters);

				// Update results (original doesn't have the username)
				Updated(intRows, strUsername);
			}

			return intRows;
		}

		/// <summary>
		/// Inserts a row in the table (backup to storage).
		/// </summary>
		/// <param name="practice">the practice name.</param>
		/// <param name="strStoragePath">the storage path.</param>
		/// <param name="strUsername">the user name modifying the row.</param>
		/// <returns>the number of rows inserted (0 if not).</returns>
		public int InsertBackupToStorage(string practice, string strStoragePath, string strUsername)
		{
			int intRows = 0;
			DataTable dtActions = this.GetPendingByMembershipUserName(practice);

			if ((dtActions != null) && (dtActions.Rows.Count == 0))
			{ 
				// Get id of the practice
				int intPracticeId = Client.Practices.GetIdByMembershipUserName(practice);

				string sql = "INSERT INTO {PracticesPrefix}UpgradeActions (PracticeId, Action, StoragePath) values (?practiceId, ?action, ?storagePath)";

				var parameters = new Dictionary<string, object>
				{
					{ "?practiceId", intPracticeId },
					{ "?action", UpgradeActionTypes.BackupToStorage },
					{ "?storagePath", strStoragePath }
				};

				// Execute
				intRows = Client.Execute(sql, parameters);

				// Update results (original doesn't have the username)
				Updated(intRows, strUsername);
			}

			return intRows;
		}

		/// <summary>
		/// Inserts a row in the table (upgrade to version).
		/// </summary>
		/// <param name="practices">the practices name.</param>
		/// <param name="strVersion">the version to upgrade to.</param>
		/// <param name="strUsername">the user name modifying the row.</param>
		/// <param name="nDBClusterId">the database cluster id where the practice should be.</param>
		/// <returns>the number of practices requested.</returns>
		public int InsertUpgradeToVersion(string[] practices, string strVersion, string strUsername, int nDBClusterId = -1)
		{
			if ((practices != null) && (practices.Length > 0))
			{
				foreach (var item in practices)
				{
					this.insertUpgradeToVersion(item, strVersion, strUsername, nDBClusterId);
				}
			}

			// Returns the number of practices requested, not the number of rows inserted.
			// Practices skipped by the version or open-action guard still count.
			return (practices != null) ? practices.Length : 0;
		}

		/// <summary>
		/// Inserts a row in the table (upgrade to version).
		/// </summary>
		/// <param name="practice">the practice name.</param>
		/// <param name="strVersion">the version to upgrade to.</param>
		/// <param name="strUsername">the user name modifying the row.</param>
		/// <param name="nDBClusterId">the database cluster id where the practice should be.</param>
		private void insertUpgradeToVersion(string practice, string strVersion, string strUsername, int nDBClusterId = -1)
		{
			// Get id of the practice
			int intPracticeId = Client.Practices.GetIdByMembershipUserName(practice);

			DataTable dtActions = this.GetPendingByMembershipUserName(practice);
			// An upgrade is queued only when the version is valid for this practice and the
			// practice has no open action.
			if (Client.PracticesVersions.IsValidVersionToUpgrade(intPracticeId, strVersion) && (dtActions != null) && (dtActions.Rows.Count == 0))
			{ 
				// Get time zone of the practice
				string strTimeZone = Client.Practices.GetTimeZoneByMembershipUserName(practice);

				// Schedules the action 8 minutes after now, converted to the practice's time zone.
				// This matches the zone conversion in GetPending.
				string sql = "INSERT INTO {PracticesPrefix}UpgradeActions (PracticeId, Action, Version, ScheduleDate, DbClusterId) values (?practiceId, ?action, ?version, CONVERT_TZ(DATE_ADD(UTC_TIMESTAMP(), INTERVAL 8 MINUTE), 'SYSTEM', ?timeZone), ?clusterId)";

				var parameters = new Dictionary<string, object>
				{
					{ "?practiceId", intPracticeId },
					{ "?action", UpgradeActionTypes.UpgradeToVersionWithDBCluster },
					{ "?version", strVersion },
					{ "?timeZone", strTimeZone },
					{ "?clusterId", nDBClusterId }
				};

				// Execute
				int intRows = Client.Execute(sql, parameters);

				// Update results (original doesn't have the username)
				Updated(intRows, strUsername);
			}
		}

		/// <summary>
		/// Inserts a row in the table (schedule upgrade to version).
		/// </summary>
		/// <param name="practices">the practices name.</param>
		/// <param name="strVersion">the version to update to.</param>
		/// <param name="dtScheduleDate">the schedule date and time to run the upgrade.</param>
		/// <param name="strUsername">the user name modifying the row.</param>
		/// <param name="nDBClusterId">the database cluster id where the practice should be.</param>
		/// <returns>the number of practices requested.</returns>
		public int InsertScheduledUpgradeToVersion(string[] practices, string strVersion, DateTime dtScheduleDate, string strUsername, int nDBClusterId = -1)
		{
			if ((practices != null) && (practices.Length > 0))
			{
				foreach (var item in practices)
				{
					this.insertScheduledUpgradeToVersion(item, strVersion, dtScheduleDate, strUsername, nDBClusterId);
				}
			}

			return (practices != null) ? practices.Length : 0;
		}

		/// <summary>
		/// Inserts a row in the table (schedule upgrade to version).
		/// </summary>
		/// <param name="practice">the practice name.</param>
		/// <param name="strVersion">the version to update to.</param>
		/// <param name="dtScheduleDate">the schedule date and time to run the upgrade.</param>
		/// <param name="strUsername">the user name modifying the row.</param>
		/// <param name="nDBClusterId">the database cluster id where the practice should be.</param>
		private void insertScheduledUpgradeToVersion(string practice, string strVersion, DateTime dtScheduleDate, string strUsername, int nDBClusterId = -1)
		{
			// Get id of the practice
			int intPracticeId = Client.Practices.GetIdByMembershipUserName(practice);

			DataTable dtActions = this.GetPendingByMembershipUserName(practice);
			if (Client.PracticesVersions.IsValidVersionToUpgrade(intPracticeId, strVersion) && (dtActions != null) && (dtActions.Rows.Count == 0))
			{
				string sql = "INSERT INTO {PracticesPrefix}UpgradeActions (PracticeId, Action, Version, ScheduleDate, DbClusterId) values (?practiceId, ?action, ?version, ?scheduleDate, ?clusterId)";

				var parameters = new Dictionary<string, object>
				{
					{ "?practiceId", intPracticeId },
					{ "?action", UpgradeActionTypes.UpgradeToVersionWithDBCluster },
					{ "?version", strVersion },
					{ "?scheduleDate", dtScheduleDate },
					{ "?clusterId", nDBClusterId }
				};

				// Execute
				int intRows = Client.Execute(sql, parameters);

				// Update results (original doesn't have the username)
				Updated(intRows, strUsername);
			}
		}

		/// <summary>
		/// Mark upgrade as started.
		/// </summary>
		/// <param name="id">the upgrade id.</param>
		public void UpdateAsStarted(int id)
		{
			string sql = "UPDATE {PracticesPrefix}UpgradeActions SET Started = 1, StartedDate = NOW(), StatusMessage = 'Started' WHERE Id = ?id";

			var parameters = new Dictionary<string, object>
			{
				{ "?id", id }
			};

			// Execute
			Client.Execute(sql, parameters);

			// Update results (original doesn't have the username)
			Updated(id, "");
		}

		/// <summary>
		/// Updates the progress and message.
		/// </summary>
		/// <param name="id">the upgrade id.</param>
		/// <param name="progress">the progress.</param>
		/// <param name="message">the message.</param>
		public void UpdateStatus(int id, int progress, string message)
		{
			// Calls with id 0 or less are ignored. This allows the helpers to run without an
			// action row.
			if (id <= 0)
			{
				return;
			}

			string sql = "UPDATE {PracticesPrefix}UpgradeActions SET StatusProgress = ?progress, StatusMessage = ?message WHERE Id = ?id";

			var parameters = new Dictionary<string, object>
			{
				{ "?progress", progress },
				{ "?message", message },
				{ "?id", id }
			};

			// Execute
			Client.Execute(sql, parameters);

			// Update results (original doesn't have the username)
			Updated(id, "");
		}

		/// <summary>
		/// Mark upgrade as completed.
		/// </summary>
		/// <param name="id">the upgrade id.</param>
		public void UpdateAsCompleted(int id)
		{
			string sql = "UPDATE {PracticesPrefix}UpgradeActions SET Completed = 1, CompletedDate = NOW(), StatusProgress = 100, StatusMessage = 'Completed' WHERE Id = ?id";

			var parameters = new Dictionary<string, object>
			{
				{ "?id", id }
			};

			// Execute
			Client.Execute(sql, parameters);

			// Update results (original doesn't have the username)
			Updated(id, "");
		}

		/// <summary>
		/// Mark upgrade as error.
		/// </summary>
		/// <param name="id">the upgrade id.</param>
		/// <param name="message">the error message.</param>
		/// <param name="messageDetail">the error message detail.</param>
		public void UpdateAsError(int id, string message, string messageDetail)
		{
			string sql = "UPDATE {PracticesPrefix}UpgradeActions SET Error = 1, ErrorDate = NOW(), ErrorMessage = ?message, StatusMessage = ?messageDetail WHERE Id = ?id";

			var parameters = new Dictionary<string, object>
			{
				{ "?message", message },
				{ "?messageDetail", messageDetail },
				{ "?id", id }
			};

			// Execute
			Client.Execute(sql, parameters);

			// Update results (original doesn't have the username)
			Updated(id, "");
		}

		/// <summary>
		/// Mark upgrade as canceled.
		/// </summary>
		/// <param name="id">the upgrade id.</param>
		/// <param name="strUsername">the user name cancelling the upgrade.</param>
		public void UpdateAsCanceled(int id, string strUsername)
		{
			string sql = "UPDATE {PracticesPrefix}UpgradeActions SET Canceled = 1, CanceledDate = NOW(), StatusMessage = 'Canceled' WHERE Id = ?id";

			var parameters = new Dictionary<string, object>
			{
				{ "?id", id }
			};

			// Execute
			Client.Execute(sql, parameters);

			// Update results (original doesn't have the username)
			Updated(id, strUsername);
		}
		/// <summary>
		/// Do sotre the information of the update and inserts the new row linked to the original.
		/// </summary>
		/// <param name="id">the upgrade id.</param>
		/// <param name="strUsername">the user name modifying the row.</param>
		private void Updated(int id, string strUsername) 
		{
			// The live row keeps Id = OriginalId and carries the current state. Each change then
			// copies it into a new row whose Id differs, which becomes one history entry. Every
			// list query filters on Id = OriginalId so that it returns only the live rows. The
			// copy must run after the UPDATE so that it captures the new username and date.
			string sql = @"
                UPDATE {PracticesPrefix}UpgradeActions SET 
                    OriginalId = Id,
                    ModifiedUsername = ?username, 
                    ModifiedDate = NOW()
                WHERE Id = ?id;

                INSERT INTO {PracticesPrefix}UpgradeActions (
                    OriginalId, PracticeId, Action, BaseDatabase, StoragePath, Practice, KeepThirdPartyIds, Version, ScheduleDate, 
                    Started, StatusProgress, StatusMessage, Completed, Error, ErrorMessage, Canceled,
                    ModifiedUsername, ModifiedDate, DBClusterId)
                SELECT
                    OriginalId, PracticeId, Action, BaseDatabase, StoragePath, Practice, KeepThirdPartyIds, Version, ScheduleDate, 
                    Started, StatusProgress, StatusMessage, Completed, Error, ErrorMessage, Canceled,
                    ModifiedUsername, ModifiedDate, DBClusterID
                FROM {PracticesPrefix}UpgradeActions
                WHERE Id = ?id;
                ";

			var parameters = new Dictionary<string, object>
				{
					{ "?id", id },
					{ "?username", strUsername }
				};

			// Execute
			Client.Execute(sql, parameters);
		}

		/// <summary>
		/// Cancels non-installed upgrades.
		/// </summary>
		/// <param name="practices">the practices name.</param>
		/// <param name="strUsername">the user name cancelling the upgrades.</param>
		public void Cancel(string[] practices, string strUsername)
		{
			if ((practices != null) && (practices.Length > 0))
			{
				foreach (var item in practices)
				{
					this.cancel(item, strUsername);
				}
			}
		}

		/// <summary>
		/// Cancels non-installed upgrades.
		/// </summary>
		/// <param name="practice">the practice name.</param>
		/// <param name="strUsername">the user name cancelling the upgrades.</param>
		private void cancel(string practice, string strUsername)
		{
			// Get id of the practice
			int intPracticeId = Client.Practices.GetIdByMembershipUserName(practice);

			// Get actions of the practice
			DataTable dtActions = this.GetPendingByMembershipUserName(practice);
			// Cancels every open action of the practice, including one that has already started.
			foreach (DataRow row in dtActions.Rows)
			{
				int id = Convert.ToInt32(row["Id"]);
				this.UpdateAsCanceled(id, strUsername);
			}
		}

		/// <summary>
		/// Cancels upgrade by id.
		/// </summary>
		/// <param name="nId">the upgrade id.</param>
		/// <param name="strUsername">the user name cancelling the upgrades.</param>
		public void CancelById(int nId, string strUsername)
		{
			this.UpdateAsCanceled(nId, strUsername);
		}

		/// <summary>
		/// Performs an upgrade action.
		/// </summary>
		/// <param name="nId">the unique id of the upgrade row to perform.</param>
		/// <param name="cancellationToken">cancellation token that could abort the upgrade (not handled yet).</param>
		/// <param name="version">the target version for the storage system tables upgrade.</param>
		public void Perform(int nId, CancellationToken cancellationToken, string version, DataAccessClient dataAccessClientSource)
		{
			try
			{
				// Set started
				Client.UpgradeActions.UpdateAsStarted(nId);

				// Get the upgrade data
				int intAction = 0;
				int intClusterId = -1;
				string strUsername = "";
				string strMembershipUserName = "";
				DataRow row = this.GetById(nId);

				if (row != null)
				{
					// Action type
					int intPracticeId = Convert.ToInt32(row["PracticeId"]);
					intAction = Convert.ToInt32(row["Action"]);
					string strBaseDatabaseName = Convert.ToString(row["BaseDatabase"]);
					string strRestoreStoragePath = Convert.ToString(row["StoragePath"]);
					string strPracticeName = Convert.ToString(row["Practice"]);
					bool bKeepThirdPartyIds = Convert.ToBoolean(row["KeepThirdPartyIds"]);
					string strVersion = Convert.ToString(row["Version"]);
					DateTime dtScheduleDate = Convert.ToDateTime(row["ScheduleDate"]);
					intClusterId = Convert.ToInt32(row["DBClusterId"]);
					strUsername = Convert.ToString(row["ModifiedUsername"]);
					string strMembershipPassword = "";

					// Get membership user name
					DataRow rowPractice = Client.Practices.GetMembershipUserNameAndPasswordById(intPracticeId);
					if (rowPractice != null)
					{
						strMembershipUserName = Convert.ToString(rowPractice["MembershipUserName"]);
						strMembershipPassword = Convert.ToString(rowPractice["MembershipPassword"]);
					}

					// Perform the action
					UpgradeActionTypes action = (UpgradeActionTypes)intAction;
					switch (action)
					{
						case UpgradeActionTypes.RestoreFromBaseDatabase:
						{
							// The practice is on another cluster, so it is backed up there first.
							// That copy goes under the row's StoragePath.
							if (dataAccessClientSource.ConnectionString != Client.ConnectionString && dataAccessClientSource.ExistsDatabaseForPractice(strMembershipUserName))
							{
								dataAccessClientSource.ChangeTo(strMembershipUserName, null);
								DateTime backupTimestamp2 = DateTime.UtcNow;

								// Backup Database 
								string databaseBackupFileName2 = dataAccessClientSource.UpgradeActions.backupDatabase(nId, cancellationToken);
								string databaseBackupFileZipName2 = this.zipFile(nId, databaseBackupFileName2, cancellationToken);
								string backupStoragePath2 = dataAccessClientSource.StorageClient.GetBackupsPath() + strRestoreStoragePath + "/";
								dataAccessClientSource.UpgradeActions.uploadDatabaseBackup(nId, databaseBackupFileZipName2, backupStoragePath2, cancellationToken);

								// Backup Storage 
								dataAccessClientSource.UpgradeActions.backupStorage(nId, backupStoragePath2, backupTimestamp2, cancellationToken);
								
							}


							if (Client.ExistsDatabaseForPractice(strMembershipUserName))
							{ 
								Client.ChangeTo(strMembershipUserName, null);
								DateTime backupTimestamp = DateTime.UtcNow;

								// Backup Database 
								string databaseBackupFileName = this.backupDatabase(nId, cancellationToken);
								string databaseBackupFileZipName = this.zipFile(nId, databaseBackupFileName, cancellationToken);
								// Example backup folder: 20240131_142500_name/. The folder name
								// comes from the UTC time when the path is built.
								string backupPath = System.DateTime.UtcNow.ToString("yyyyMMdd_HHmmss") + "_" + strMembershipUserName;
								string backupStoragePath = Client.StorageClient.GetBackupsPath() + backupPath + "/";
								this.uploadDatabaseBackup(nId, databaseBackupFileZipName, backupStoragePath, cancellationToken);

								// Backup Storage 
								this.backupStorage(nId, backupStoragePath, backupTimestamp, cancellationToken);
							}

							// Download Base Database
							string baseDatabaseZipPath = Client.StorageClient.GetBaseDatabasePath(strBaseDatabaseName) + "/";
							string databaseBackupFileZipName1 = this.downloadDatabaseBackup(nId, baseDatabaseZipPath, cancellationToken);
							string databaseBackupFileName1 = this.unzipFile(nId, databaseBackupFileZipName1, cancellationToken);

							// Restore Database
							this.restoreDatabase(nId, strMembershipUserName, databaseBackupFileName1, cancellationToken);

							Client.ChangeTo(strMembershipUserName, null);

							// Get Source practice
							string sourceMembership = Client.JaltaLioCloud.GetMembershipUserNameById(1);
							
							// Delete Storage
							this.deleteStorage(nId, cancellationToken);

							// Restore Storage base database
							this.restoreStorageFromBaseDatabase(nId, baseDatabaseZipPath, cancellationToken);
							this.updateDatabaseVersion(nId, cancellationToken);
							this.updateDatabaseConfig(nId, strMembershipUserName, strMembershipPassword, bKeepThirdPartyIds, cancellationToken);

							// Update db cluster id
							Client.Practices.UpdateDBClusterId(intPracticeId, intClusterId);

							this.resetUsersHasCognitoFlag(nId, cancellationToken);
                            this.resetUsersHasEmailFlag(nId, cancellationToken);
							this.resetHasUserRegistrationFlag(nId, cancellationToken);

							// Catalogs are copied from the practice whose id is 1 unless the
							// restored practice is that same practice. In that case they are
							// cleared and rebuilt from its own data.
							if (sourceMembership != strMembershipUserName)
							{
								this.copyCatalogsBookingService(nId, cancellationToken, sourceMembership);
							}
							else
							{
								this.clearCatalogsBookingService(nId, cancellationToken);
								this.loadCatalogsBookingService(nId, cancellationToken);
							}

							// Removes the practice from the auth service and resets its auth sync
							// date, so its entry is rebuilt from the restored data.
							this.deleteFromAuthService(nId, cancellationToken, strMembershipUserName);

							break;
						}
						case UpgradeActionTypes.RestoreFromStorage:
						{
							if (dataAccessClientSource.ConnectionString != Client.ConnectionString && dataAccessClientSource.ExistsDatabaseForPractice(strMembershipUserName))
							{
								dataAccessClientSource.ChangeTo(strMembershipUserName, null);
								DateTime backupTimestamp2 = DateTime.UtcNow;

								// Backup Database 
								string databaseBackupFileName2 = dataAccessClientSource.UpgradeActions.backupDatabase(nId, cancellationToken);
								string databaseBackupFileZipName2 = this.zipFile(nId, databaseBackupFileName2, cancellationToken);
								string backupPath2 = System.DateTime.UtcNow.ToString("yyyyMMdd_HHmmss") + "_" + strMembershipUserName;
								string backupStoragePath2 = dataAccessClientSource.StorageClient.GetBackupsPath() + backupPath2 + "/";
								dataAccessClientSource.UpgradeActions.uploadDatabaseBackup(nId, databaseBackupFileZipName2, backupStoragePath2, cancellationToken);

								// Backup Storage 
								dataAccessClientSource.UpgradeActions.backupStorage(nId, backupStoragePath2, backupTimestamp2, cancellationToken);
							}


							if (Client.ExistsDatabaseForPractice(strMembershipUserName))
							{ 
								Client.ChangeTo(strMembershipUserName, null);
								DateTime backupTimestamp = DateTime.UtcNow;

								// Backup Database 
								string databaseBackupFileName = this.backupDatabase(nId, cancellationToken);
								string databaseBackupFileZipName = this.zipFile(nId, databaseBackupFileName, cancellationToken);
								string backupPath = System.DateTime.UtcNow.ToString("yyyyMMdd_HHmmss") + "_" + strMembershipUserName;
								string backupStoragePath = Client.StorageClient.GetBackupsPath() + backupPath + "/";
								this.uploadDatabaseBackup(nId, databaseBackupFileZipName, backupStoragePath, cancellationToken);

								// Backup Storage 
								this.backupStorage(nId, backupStoragePath, backupTimestamp, cancellationToken);
							}

							// Download Database
							string databaseBackupPath = Client.StorageClient.GetBackupsPath() + strRestoreStoragePath + "/";
							string databaseBackupFileZipName1 = this.downloadDatabaseBackup(nId, databaseBackupPath, cancellationToken);
							string databaseBackupFileName1 = this.unzipFile(nId, databaseBackupFileZipName1, cancellationToken);

							// Restore Database
							this.restoreDatabase(nId, strMembershipUserName, databaseBackupFileName1, cancellationToken);

							Client.ChangeTo(strMembershipUserName, null);

							// Get Source practice
							string sourceMembership = Client.JaltaLioCloud.GetMembershipUserNameById(1);

							// Delete Storage
							this.deleteStorage(nId, cancellationToken);

							// Restore Storage
							if (this.existsStorageBackup(nId, databaseBackupPath, cancellationToken))
							{
								this.restoreStorageFromBackup(nId, databaseBackupPath, cancellationToken);
							}
							else
							{
								this.restoreStorageFromBaseDatabase(nId, databaseBackupPath, cancellationToken);
							}

							this.updateDatabaseVersion(nId, cancellationToken);
							this.updateDatabaseConfig(nId, strMembershipUserName, strMembershipPassword, bKeepThirdPartyIds, cancellationToken);

							// Update db cluster id
							Client.Practices.UpdateDBClusterId(intPracticeId, intClusterId);

							this.resetUsersHasCognitoFlag(nId, cancellationToken);
                            this.resetUsersHasEmailFlag(nId, cancellationToken);
							this.resetHasUserRegistrationFlag(nId, cancellationToken);

							if (sourceMembership != strMembershipUserName)
							{
								this.copyCatalogsBookingService(nId, cancellationToken, sourceMembership);
							}
							else
							{
								this.clearCatalogsBookingService(nId, cancellationToken);
								this.loadCatalogsBookingService(nId, cancellationToken);
							}

							this.deleteFromAuthService(nId, cancellationToken, strMembershipUserName);

							break;
						}
						case UpgradeActionTypes.RestoreFromPractice:
						{
							if (Client.ExistsDatabaseForPractice(strMembershipUserName))
							{ 
								Client.ChangeTo(strMembershipUserName, null);
								DateTime backupTimestamp = DateTime.UtcNow;

								// Backup Database 
								string databaseBackupFileName = this.backupDatabase(nId, cancellationToken);
								string databaseBackupFileZipName = this.zipFile(nId, databaseBackupFileName, cancellationToken);
								string backupPath = System.DateTime.UtcNow.ToString("yyyyMMdd_HHmmss") + "_" + strMembershipUserName;
								string backupStoragePath = Client.StorageClient.GetBackupsPath() + backupPath + "/";
								this.uploadDatabaseBackup(nId, databaseBackupFileZipName, backupStoragePath, cancellationToken);

								// Backup Storage 
								this.backupStorage(nId, backupStoragePath, backupTimestamp, cancellationToken);
							}

							// The source backup path is built before the backup. The download
							// below reads from the same name under this client's backups path.
							string sourceBackupPath = System.DateTime.UtcNow.ToString("yyyyMMdd_HHmmss") + "_" + strPracticeName;

							dataAccessClientSource.ChangeTo(strPracticeName, null);
							DateTime sourceBackupTimestamp = DateTime.UtcNow;

							// Backup Source Database 
							string sourceDatabaseBackupFileName = dataAccessClientSource.UpgradeActions.backupDatabase(nId, cancellationToken);
							string sourceDatabaseBackupFileZipName = this.zipFile(nId, sourceDatabaseBackupFileName, cancellationToken);
							string sourceStorageBackupPath = dataAccessClientSource.StorageClient.GetBackupsPath() + sourceBackupPath + "/";
							dataAccessClientSource.UpgradeActions.uploadDatabaseBackup(nId, sourceDatabaseBackupFileZipName, sourceStorageBackupPath, cancellationToken);

							// Backup Source Storage 
							dataAccessClientSource.UpgradeActions.backupStorage(nId, sourceStorageBackupPath, sourceBackupTimestamp, cancellationToken);

							// Download Database
							string databaseBackupPath1 = Client.StorageClient.GetBackupsPath() + sourceBackupPath + "/";
							string databaseBackupFileZipName1 = this.downloadDatabaseBackup(nId, databaseBackupPath1, cancellationToken);
							string databaseBackupFileName1 = this.unzipFile(nId, databaseBackupFileZipName1, cancellationToken);

							// Restore Database
							this.restoreDatabase(nId, strMembershipUserName, databaseBackupFileName1, cancellationToken);

							Client.ChangeTo(strMembershipUserName, null);

							// Get Source practice
							string sourceMembership = Client.JaltaLioCloud.GetMembershipUserNameById(1);

							// Delete Storage
							this.deleteStorage(nId, cancellationToken);

							// Restore Storage
							this.restoreStorageFromBackup(nId, databaseBackupPath1, cancellationToken);
							this.updateDatabaseVersion(nId, cancellationToken);
							this.updateDatabaseConfig(nId, strMembershipUserName, strMembershipPassword, bKeepThirdPartyIds, cancellationToken);

							// Update db cluster id
							Client.Practices.UpdateDBClusterId(intPracticeId, intClusterId);

							this.resetUsersHasCognitoFlag(nId, cancellationToken);
                            this.resetUsersHasEmailFlag(nId, cancellationToken);
							this.resetHasUserRegistrationFlag(nId, cancellationToken);

							if (sourceMembership != strMembershipUserName)
							{
								this.copyCatalogsBookingService(nId, cancellationToken, sourceMembership);
							}
							else
							{
								this.clearCatalogsBookingService(nId, cancellationToken);
								this.loadCatalogsBookingService(nId, cancellationToken);
							}

							this.deleteFromAuthService(nId, cancellationToken, strMembershipUserName);
							break;
						}
						case UpgradeActionTypes.BackupToStorage:
						{
							Client.ChangeTo(strMembershipUserName, null);
							DateTime backupTimestamp1 = DateTime.UtcNow;

							// Backup Database 
							string databaseBackupFileName3 = this.backupDatabase(nId, cancellationToken);
							string databaseBackupFileZipName3 = this.zipFile(nId, databaseBackupFileName3, cancellationToken);
							string backupStoragePath1 = Client.StorageClient.GetBackupsPath() + strRestoreStoragePath + "/";
							this.uploadDatabaseBackup(nId, databaseBackupFileZipName3, backupStoragePath1, cancellationToken);

							// Backup Storage 
							this.backupStorage(nId, backupStoragePath1, backupTimestamp1, cancellationToken);
							break;
						}
						case UpgradeActionTypes.UpgradeToVersion:
                        case UpgradeActionTypes.UpgradeToVersionWithDBCluster:
						{
                            Client.ChangeTo(strMembershipUserName, null);

							// Get database version
							DataSet dataSet = this.getDatabaseVersion(nId, cancellationToken);

							// This timestamp both names the backup folder and marks the point that
							// the storage rollback restores to.
							DateTime backupTimestamp3 = DateTime.UtcNow;

							// Backup Database 
							string databaseBackupFileName4 = this.backupDatabase(nId, cancellationToken);
							string databaseBackupFileZipName4 = this.zipFile(nId, databaseBackupFileName4, cancellationToken);
							string backupPath1 = backupTimestamp3.ToString("yyyyMMdd_HHmmss") + "_" + strMembershipUserName;
							string backupStoragePath2 = Client.StorageClient.GetBackupsPath() + backupPath1 + "/";
							this.uploadDatabaseBackup(nId, databaseBackupFileZipName4, backupStoragePath2, cancellationToken);

							// Backup Storage 
							this.backupStorage(nId, backupStoragePath2, backupTimestamp3, cancellationToken);

							try
							{
								// Get jaltalio version
								string jaltalioVersion = Client.PracticesVersions.GetJaltaLioVersionByPracticeId(Client.LoggedPracticeId);

								// Upgrade Database
								this.upgradeDatabase(nId, strVersion, cancellationToken);

								// Upgrade Storage
								this.upgradeStorage(nId, cancellationToken, version);
                                
                                this.updateDatabaseVersion(nId, cancellationToken);
								this.updateHl7Config(nId, cancellationToken);
								this.syncRamp(nId, cancellationToken);
								this.deleteStackIfNotUsed(nId, jaltalioVersion, cancellationToken);
								Client.MyJaltaLio.SyncFromUpgrade(nId, cancellationToken);
							}
							catch (Exception ex)
							{

								// On failure, the action is marked as an error and the database,
								// storage and version record are restored from the backup just
								// taken. The exception is then rethrown, so the outer catch
								// records the error again.
								this.UpdateAsError(nId, "Upgrade failed: " + ex.Message, "Error: " + ex.Message + ".\r\n" + ex.ToString());
								this.UpdateStatus(nId, 0, "Starting rollback");

								// Download Database
								string databaseBackupPath3 = backupStoragePath2;
								string databaseBackupFileZipName3 = this.downloadDatabaseBackup(nId, databaseBackupPath3, cancellationToken);
								string databaseBackupFileName3 = this.unzipFile(nId, databaseBackupFileZipName3, cancellationToken);

								// Restore Database
								this.restoreDatabase(nId, strMembershipUserName, databaseBackupFileName3, cancellationToken);
								Client.ChangeTo(strMembershipUserName, null);

								// Restore Storage
								this.restoreStorageRollback(nId, backupTimestamp3, cancellationToken);

								// Restore database version
								this.updateDatabaseVersion(nId, dataSet, cancellationToken);

								this.UpdateStatus(nId, 100, "Rollback completed");
								throw new Exception("Rollback completed, error: " + ex.Message);
							}
							break;
						}
						case UpgradeActionTypes.SwitchDatabaseCluster:
						{
                            // A cluster switch needs the practice database on a separate source
                            // cluster. Otherwise it throws before the cluster id changes.
                            if (dataAccessClientSource.ConnectionString != Client.ConnectionString && dataAccessClientSource.ExistsDatabaseForPractice(strMembershipUserName))
							{
                                string backupPath = System.DateTime.UtcNow.ToString("yyyyMMdd_HHmmss") + "_" + strMembershipUserName;

                                // Switch source
                                dataAccessClientSource.ChangeTo(strMembershipUserName, null);

                                DateTime backupTimestampSource = DateTime.UtcNow;

                                // Backup Database 
                                string databaseBackupFileNameSource = dataAccessClientSource.UpgradeActions.backupDatabase(nId, cancellationToken);
                                string databaseBackupFileZipNameSource = this.zipFile(nId, databaseBackupFileNameSource, cancellationToken);
                                string backupStoragePathSource = dataAccessClientSource.StorageClient.GetBackupsPath() + backupPath + "/";
                                dataAccessClientSource.UpgradeActions.uploadDatabaseBackup(nId, databaseBackupFileZipNameSource, backupStoragePathSource, cancellationToken);

                                // Download Database
                                string databaseBackupPath = dataAccessClientSource.StorageClient.GetBackupsPath() + backupPath + "/";
                                string databaseBackupFileZipName = this.downloadDatabaseBackup(nId, databaseBackupPath, cancellationToken);
                                string databaseBackupFileName = this.unzipFile(nId, databaseBackupFileZipName, cancellationToken);

                                // Restore Database
                                this.restoreDatabase(nId, strMembershipUserName, databaseBackupFileName, cancellationToken);
							}
							else
							{
								throw new Exception("Database for practice [" + strMembershipUserName + "] does not exist in source.");
							}

							// Update db cluster id
							Client.Practices.UpdateDBClusterId(intPracticeId, intClusterId);

							// Drop database
							if (dataAccessClientSource.ConnectionString != Client.ConnectionString)
							{
								dataAccessClientSource.DropDatabase(strMembershipUserName);
							}

							break;
						}
					}
				}

				// Mark as completed
				Client.UpgradeActions.UpdateAsCompleted(nId);

				if ((intAction == (int)UpgradeActionTypes.UpgradeToVersion) ||
                    (intAction == (int)UpgradeActionTypes.UpgradeToVersionWithDBCluster))
				{
					// Upgrades inserted through the public methods default the cluster id to -1.
					// Any id of 0 or more queues a cluster switch to run after the upgrade.
					if (intClusterId >= 0)
					{
						logger.Info(string.Format("Upgrade inserting switch cluster {0}, true, {1}, {2}.", strMembershipUserName, strUsername, intClusterId));

						this.InsertSwitchDatabaseCluster(strMembershipUserName, true, strUsername, intClusterId);
					}
				}
			}
			catch(Exception ex)
			{
				// Mark as error
				Client.UpgradeActions.UpdateAsError(nId, ex.Message, "Error: " + ex.Message + ".\r\n" + ex.ToString());

				// Throw exception
				throw;
			}
		}

		/// <summary>
		/// Checks if exists storage backup files in the storage path.
		/// </summary>
		/// <param name="nId">the unique id of the upgrade row to perform.</param>
		/// <param name="restoreStoragePath">the storage path.</param>
		/// <param name="cancellationToken">cancellation token that could abort the restore (not handled yet).</param>
		/// <returns>true if the storage backup exists.</returns>
		private bool existsStorageBackup(int nId, string restoreStoragePath, CancellationToken cancellationToken)
		{
			Client.UpgradeActions.UpdateStatus(nId, 0, "Storage restore from backup starting, check if exists");

			ExistsRequest request = new ExistsRequest
			{
				Path = restoreStoragePath + "storage.txt"
			};

			ExistsResponse response = this.Client.StorageClient.Exists(request);

			Client.UpgradeActions.UpdateStatus(nId, 0, "Storage restore from backup starting, check if exists");

			return response.Exists;
		}

		/// <summary>
		/// Backups the database to a temporal file (mysqldump, one thread, low performance).
		/// </summary>
		/// <param name="nId">the unique id of the upgrade row to perform.</param>
		/// <param name="cancellationToken">cancellation token that could abort the backup (not handled yet).</param>
		/// <returns>a string with the name of the file backed up (physic path).</returns>
		private string backupDatabase(int nId, CancellationToken cancellationToken)
		{
			if (cancellationToken.IsCancellationRequested)
			{
				return null;
			}

			Client.UpgradeActions.UpdateStatus(nId, 0, "Database backup starting");

			// Backups are read through the read-only connection string. Zero dates are allowed so
			// such rows export without a conversion error.
			var csbString = new MySqlConnectionStringBuilder(this.Client.ConnectionStringReadOnly);
			csbString.AllowZeroDateTime = true;

			// Get database
			using (MySqlConnection conn = new MySqlConnection(csbString.GetConnectionString(true)))
			{
				using (MySqlCommand cmd = new MySqlCommand())
				{
					using (MySqlBackup mb = new MySqlBackup(cmd))
					{
						int progressStep = -1;
						int progressStepSize = 10;

						// Set up file for the backup
						string strFolderName = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "JaltaLio");
						System.IO.Directory.CreateDirectory(strFolderName);
						string strFileName = System.IO.Path.Combine(strFolderName, System.IO.Path.GetRandomFileName()) + ".sql";

						cmd.Connection = conn;
						cmd.CommandTimeout = 120;
						conn.Open();

						// Set up export information
						mb.ExportInfo.IntervalForProgressReport = 50;
						mb.ExportInfo.GetTotalRowsBeforeExport = true;

						// Set up even handler for the event caused by ExportToFile method
						mb.ExportProgressChanged += delegate(object sender, ExportProgressArgs e)
						{
							// The row counts are widened to ulong before multiplying by 100 so the
							// product cannot overflow an int.
							int progress = (int)(((ulong)e.CurrentRowIndexInAllTables * 100) / (ulong)e.TotalRowsInAllTables);

							// Only update each frProgressStepSize % progression
							if (progress > progressStep)
							{
								string progressMessage = string.Format("Database backup running, row {0} of {1}", e.CurrentRowIndexInAllTables, e.TotalRowsInAllTables);
								Client.UpgradeActions.UpdateStatus(nId, progress, progressMessage);

								// The threshold is rounded to the next multiple of 10, minus 1.
								// Example: progress 37 gives 47, then 40, then 39, so the next
								// report fires at 40. Status writes happen about every 10%.
								progressStep = progress + progressStepSize;
								progressStep = progressStep - (progressStep % progressStepSize);
								progressStep--;
							}
							
							// Cancel backup if requested
							if (cancellationToken.IsCancellationRequested)
							{
								mb.StopAllProcess();
							}
						};

						// Set up even handler for the event caused by ExportToFile method
						mb.ExportCompleted += delegate(object sender, ExportCompleteArgs e)
						{
							int progress = 0;
							string progressMessage = "";

							// Set message 
							if (e.CompletionType == MySqlBackup.ProcessEndType.UnknownStatus) { progressMessage = "Unexpected error while running database backup"; }
							if (e.CompletionType == MySqlBackup.ProcessEndType.Error) { progressMessage = "Error while running database backup"; }
							if (e.CompletionType == MySqlBackup.ProcessEndType.Cancelled) { progressMessage = "Database backup canceled"; }
							if (e.CompletionType == MySqlBackup.ProcessEndType.Complete) { progressMessage = "Database backup completed"; progress = 100; }

							// Add error
							if (e.HasError && (e.LastError != null))
							{
								progressMessage = progressMessage + ": " + e.LastError.Message;
							}

							Client.UpgradeActions.UpdateStatus(nId, progress, progressMessage);
						};

						// Backup to file
						mb.ExportToFile(strFileName);

						Client.UpgradeActions.UpdateStatus(nId, 100, "Database backup completed '" + strFileName + "'");
						return strFileName;
					}
				}
			}
		}

		/// <summary>
		/// Restores the database from the temporal file (mysql, one thread, low performance).
		/// </summary>
		/// <param name="nId">the unique id of the upgrade row to perform.</param>
		/// <param name="fileName">the backup file to restore.</param>
		/// <param name="cancellationToken">cancellation token that could abort the restore (not handled yet).</param>
		private void restoreDatabase(int nId, string strPracticeName, string fileName, CancellationToken cancellationToken)
		{
			if (cancellationToken.IsCancellationRequested)
			{
				return;
			}

			Client.UpgradeActions.UpdateStatus(nId, 0, "Database restore starting");

			// Get database name
			string strDatabaseName = Client.GetDatabaseForPractice(strPracticeName);

			var csbString = new MySqlConnectionStringBuilder(this.Client.ConnectionString);
			csbString.AllowZeroDateTime = true;
			// No default database is set, because the target database is dropped and then
			// recreated by the import.
			csbString.Database = null;

			using (MySqlConnection conn = new MySqlConnection(csbString.GetConnectionString(true)))
			{
				using (MySqlCommand cmd = new MySqlCommand())
				{
					using (MySqlBackup mb = new MySqlBackup(cmd))
					{
						int progressStep = -1;
						int progressStepSize = 10;

						conn.Open();

						cmd.Connection = conn;
						cmd.CommandTimeout = 120;
						// The target database is dropped before the import, so the restore always
						// starts from an empty database. Backticks in the name are doubled for
						// quoting.
						cmd.CommandText = "DROP DATABASE IF EXISTS `" + strDatabaseName.Replace("`", "``") + "`";
						cmd.ExecuteNonQuery();

						mb.ImportInfo.TargetDatabase = strDatabaseName;
						mb.ImportInfo.IntervalForProgressReport = 50;
						mb.ImportInfo.IgnoreSqlError = false;
						mb.ImportInfo.DatabaseDefaultCharSet = "utf8";

						// Set up even handler for the event caused by ImportFromFile method
						mb.ImportProgressChanged += delegate(object sender, ImportProgressArgs e)
						{
							int progress = (int)(((ulong)e.CurrentBytes * 100) / (ulong)e.TotalBytes);

							// Only update each frProgressStepSize % progression
							if (progress > progressStep)
							{
								string progressMessage = string.Format("Database restore running, bytes {0} of {1}", e.CurrentBytes, e.TotalBytes);
								Client.UpgradeActions.UpdateStatus(nId, progress, progressMessage);

								progressStep = progress + progressStepSize;
								progressStep = progressStep - (progressStep % progressStepSize);
								progressStep--;
							}
							
							// Cancel restore if requested
							if (cancellationToken.IsCancellationRequested)
							{
								mb.StopAllProcess();
							}
						};

						// Set up even handler for the event caused by ImportFromFile method
						mb.ImportCompleted += delegate(object sender, ImportCompleteArgs e)
						{
							int progress = 0;
							string progressMessage = "";

							if (e.CompletedType == ImportCompleteArgs.CompleteType.Error) { progressMessage = "Error while running database restore"; }
							if (e.CompletedType == ImportCompleteArgs.CompleteType.Cancelled) { progressMessage = "Database restore canceled"; }
							if (e.CompletedType == ImportCompleteArgs.CompleteType.Completed) { progressMessage = "Database restore completed"; progress = 100; }
							
							// Add error
							if (e.HasErrors && (e.LastError != null))
							{
								progressMessage = progressMessage + ": " + e.LastError.Message;
							}

							Client.UpgradeActions.UpdateStatus(nId, progress, progressMessage);
						};

						// Restore
						mb.ImportFromFile(fileName);
						// The temporary .sql file is deleted only after a successful import. If
						// the import throws, the file stays behind.
						File.Delete(fileName);

						Client.UpgradeActions.UpdateStatus(nId, 100, "Database restore completed '" + fileName + "'");
						return;
					}
				}
			}
		}

		/// <summary>
		/// Upgrade database to required version.
		/// </summary>
		/// <param name="nId">the unique id of the upgrade row to perform.</param>
		/// <param name="strVersion">the target version.</param>
		/// <param name="cancellationToken">cancellation token that could abort the restore (not handled yet).</param>
		private void upgradeDatabase(int nId, string strVersion, CancellationToken cancellationToken)
		{
			if (cancellationToken.IsCancellationRequested)
			{
				return;
			}

			Client.UpgradeActions.UpdateStatus(nId, 0, "Database upgrade starting");

			// Get name for source practice version and target version
			string strFromJaltaLioVersion = Client.Practices_Versions.GetSortableNameByName(strVersion);

			string sqlCurVersion = Client.Versions.GetJaltaLio();
			string sqlJaltaLioVersion = Client.Practices_Versions.GetSortableNameByName(sqlCurVersion);

			// Check if database has greater version
			if (strFromJaltaLioVersion.CompareTo(sqlJaltaLioVersion) <= 0)
			{
				throw new Exception("Database already in version '" + strVersion + "'");
			}

			// Get last executed script
			string lastScript = Client.DBScripts.GetLastExecutedScript();

			// Get list
			GetListRequest request = new GetListRequest
			{
				Path = Client.StorageClient.GetDatabaseScriptsPath(),
				PathAfter = Client.StorageClient.GetDatabaseScriptsPath() + lastScript
			};

			GetListResponse response = Client.StorageClient.GetList(request);
			int totalScripts = response.Paths.Length;
			var paths = response.Paths;

			if (totalScripts == 0)
			{
				throw new Exception("There are no scripts to execute, last executed '" + lastScript + "'");
			}

			bool versionUpgraded = false;

			// Execute all scripts
			for (int i = 0; i < totalScripts; i++)
			{
				int progress = (i * 100) / totalScripts;
				string strPath = paths[i];

				string progressMessage = "Database upgrade running, script '" + strPath + "'";
				Client.UpgradeActions.UpdateStatus(nId, progress, progressMessage);

				// Get contents of the file
				DownloadRequest request2 = new DownloadRequest
				{
					StorageFolder = StorageFolder.Database,
					Path = Client.StorageClient.GetDatabaseScriptsPath() + strPath
				};

				using (MemoryStream ms = new MemoryStream(Client.StorageClient.Download(request2).Bytes))
				using (StreamReader sr = new StreamReader(ms))
				{
					string currentScript = strPath;
					// Get file content
					string sqlText = sr.ReadToEnd();

					// Validate if it is not the last, last script creates database trigger AFTER INSERT that was failing in
					// update insurance plan when ini file update insuranceplans inner join payer.payers on Code = PayerId set insuranceplans.labcorppayercode=payers.LabCorpPayerCode;
					// any executes insert
					// For now we will remove the labcorppayercode for  ini file and we will do update here
					if (sqlText.Contains("update insuranceplans inner join payer.payers on Code = PayerId set insuranceplans.labcorppayercode=payers.LabCorpPayerCode;"))
					{
						// Update 
						UpdateInsurancePlans();

						// Update scripts executed
						Client.DBScripts.insert(currentScript);
					}
					else
					{
						Client.DBScripts.Execute(currentScript, sqlText, 600);
					}
				}

				// Get version after
				sqlCurVersion = Client.Versions.GetJaltaLio();
				sqlJaltaLioVersion = Client.Practices_Versions.GetSortableNameByName(sqlCurVersion);

				// If changed to requested version stop
				if (strFromJaltaLioVersion.CompareTo(sqlJaltaLioVersion) == 0)
				{
					Client.UpgradeActions.UpdateStatus(nId, 100, "Database upgrade running, version changed to '" + strVersion + "'");

					versionUpgraded = true;
					break;
				}
				// Otherwise 
				else if (strFromJaltaLioVersion.CompareTo(sqlJaltaLioVersion) < 0)
				{
					throw new Exception("Database upgraded to incorrect version '" + strVersion + "'");
 				}
			}

			// Any upgrade, cancel cache
			if (versionUpgraded)
			{
				Client.JaltaLioCloud.Reset();
				Client.HL7MessageServers.UpdateNewUrlInvite();

				// Encrypt
				if (!Client.GlobalSettings.FieldsEncrypted())
				{
					// Encrypt emails
					Client.GlobalSettings.EncryptFields();
					Client.Users.EncryptFields();
					Client.HL7MessageServers.EncryptFields();

					// Mark as encrypted as completed
					Client.GlobalSettings.UpdateFieldsEncrypted();
				}


				// Update accept for compass
				Client.Users.UpdateTermsAndConditionsAgreeMajorUpgrade(Client.LoggedPracticeVersion, strVersion);
			}

			// Not upgraded?
			if (!versionUpgraded)
			{
				throw new Exception("Database didn't upgrade to the requested version: '" + strVersion + "'");
			}

			Client.UpgradeActions.UpdateStatus(nId, 0, "Database upgrade completed");
		}

		/// <summary>
		/// Updates the db version (practices.version).
		/// </summary>
		/// <param name="nId">the unique id of the upgrade row to perform.</param>
		/// <param name="cancellationToken">cancellation token that could abort the restore (not handled yet).</param>
		private void updateDatabaseVersion(int nId, CancellationToken cancellationToken)
		{
			if (cancellationToken.IsCancellationRequested)
			{
				return;
			}

			Client.UpgradeActions.UpdateStatus(nId, 0, "Database version update starting");

			int intPracticeId = Client.LoggedPracticeId;
			string strVersion = Client.Versions.GetJaltaLio();
			Client.Practices.UpdateVersion(intPracticeId, strVersion);

			Client.UpgradeActions.UpdateStatus(nId, 100, "Database version update completed");
		}		

		/// <summary>
		/// Updates the Hl7 config (practices.dataaccess) table with existing hl7 message servers of the practice.
		/// </summary>
		/// <param name="nId">the unique id of the upgrade row to perform.</param>
		/// <param name="cancellationToken">cancellation token that could abort the restore (not handled yet).</param>
		private void updateHl7Config(int nId, CancellationToken cancellationToken)
		{
			try
			{
				if (cancellationToken.IsCancellationRequested)
				{
					return;
				}

				Client.UpgradeActions.UpdateStatus(nId, 0, "Hl7 config update starting");
				DataTable dtHl7Servers = Client.HL7MessageServers.GetToMoveToPracticesApp();
				if (dtHl7Servers.Rows.Count > 0)
				{
					//only execute when hl7 is enabled
					if (!Client.HL7.HasHL7Role())
					{
						Client.UpgradeActions.UpdateStatus(nId, 100, "Hl7 config update completed (The hl7 message servers could not be migrated because the hl7 integration is not enabled for the practice)");
						return;
					}

					HL7.Config cfg = Client.HL7.GetConfig();

					foreach (DataRow dataRow in dtHl7Servers.Rows)
					{
						int nHl7MessageServerId = Convert.ToInt32(dataRow["Hl7MessageServerId"]);
						int nServiceType = Convert.ToInt32(dataRow["ServiceType"]);
						string strExternalInfo = Convert.ToString(dataRow["ExternalInfo"]);
						string strPracticeInfo = Convert.ToString(dataRow["PracticeInfo"]);
						bool bSaveChargesToChargeCapture = Convert.ToBoolean(dataRow["SaveChargesToChargeCapture"]);

						// TouchMD takes the server's value only when no facility id is configured
						// yet. The other services always overwrite their settings.
						if (nServiceType == 1 && strExternalInfo == "TouchMD")
						{
							if (string.IsNullOrEmpty(cfg.TouchMDFacilityId) && strPracticeInfo != string.Empty)
							{
								cfg.TouchMDEnabled = true;
								cfg.TouchMDFacilityId = strPracticeInfo;
								cfg.TouchMDThirdPartyFacilityId = strPracticeInfo;
							}
						}
						else if (nServiceType == 2 && strExternalInfo == "DravaRen")
						{
							cfg.DravaRenEnabled = true;
							cfg.DravaRenFacilityId = strPracticeInfo;
							cfg.DravaRenThirdPartyFacilityId = strPracticeInfo;
						}
						else if (nServiceType == 10 && strExternalInfo == "PelraTo")
						{
							cfg.PelraToEnabled = true;
							cfg.PelraToFacilityId = strPracticeInfo;
							cfg.PelraToThirdPartyFacilityId = strPracticeInfo;
							cfg.PelraToSaveDFTToChargeCapture = bSaveChargesToChargeCapture;

							// Providers
							DataTable dtProviders = Client.HL7MessageServerPracticeIds.GetByHL7MessageServerId(nHl7MessageServerId);
							if (dtProviders.Rows.Count > 0)
							{
								HL7.PracticeThirdPartyProvider[] lstProviders = new HL7.PracticeThirdPartyProvider[dtProviders.Rows.Count];
								for (int i = 0; i < dtProviders.Rows.Count; i++)
								{
									lstProviders[i] = new HL7.PracticeThirdPartyProvider
									{
										ProviderId = Convert.ToInt32(dtProviders.Rows[i]["ProviderId"]),
										FacilityId = Convert.ToString(dtProviders.Rows[i]["PracticeId"]),
										ThirdPartyFacilityId = Convert.ToString(dtProviders.Rows[i]["PracticeId"])
									};
								}

								Client.HL7.UpdatePracticeThirdPartyProvidersPelraTo(lstProviders);
							}
							if (dtProviders != null)
							{
								dtProviders.Clear();
								dtProviders.Dispose();
								dtProviders = null;
							}
						}
						else if (nServiceType == 12 && strExternalInfo == "Compass")
						{
							cfg.CompassEnabled = true;
						}

						// Each migrated server is disabled, so a later run does not migrate it
						// again.
						Client.HL7MessageServers.UpdateAsDisabledById(nHl7MessageServerId);
					}
					Client.HL7.UpdateConfig(cfg);

					Client.UpgradeActions.UpdateStatus(nId, 100, "Hl7 config update completed");
				}
				else
				{
					Client.UpgradeActions.UpdateStatus(nId, 100, "Hl7 config update completed (There are no hl7 message servers to migrate)");
				}

				if (dtHl7Servers != null)
				{
					dtHl7Servers.Clear();
					dtHl7Servers.Dispose();
					dtHl7Servers = null;
				}
			}
			catch (Exception ex)
			{
				throw new Exception(string.Format("An error occurred while trying to update the hl7 config. Error: {0}", ex.Message), ex);
			}
		}

		/// <summary>
		/// Sync ramp.
		/// </summary>
		/// <param name="nId">the unique id of the upgrade row to perform.</param>
		/// <param name="cancellationToken">cancellation token that could abort the restore (not handled yet).</param>
		private void syncRamp(int nId, CancellationToken cancellationToken)
		{
			try
			{
				if (cancellationToken.IsCancellationRequested)
				{
					return;
				}

				Client.UpgradeActions.UpdateStatus(nId, 0, "Sync ramp starting");

				DataTable dtRefSources = Client.RefSource.GetSyncedToRamp();
				DataTable dtProcedureCategories = Client.ProcedureCategories.GetSyncedToRamp();

				Client.Ramp.SyncSettings(dtRefSources, dtProcedureCategories);

				Client.UpgradeActions.UpdateStatus(nId, 100, "Sync ramp completed");
			}
			catch (Exception ex)
			{
				throw new Exception(string.Format("An error occurred while trying to sync ramp. Error: {0}", ex.Message), ex);
			}
		}

		/// <summary>
		/// Delete a stack.
		/// </summary>
		/// <param name="nId">the unique id of the upgrade row to perform.</param>
		/// <param name="strVersion">the verison of the stack to remove.</param>
		/// <param name="cancellationToken">cancellation token that could abort the restore (not handled yet).</param>
		private void deleteStackIfNotUsed(int nId, string strVersion, CancellationToken cancellationToken)
		{
			try
			{
				if (cancellationToken.IsCancellationRequested)
				{
					return;
				}

				if (this.Client.RemoveVersionAfterUpgrade)
				{
					if (!String.IsNullOrEmpty(strVersion))
					{
						int nPracticesByVersion = this.Client.Practices.GetCountByVersionName(strVersion);
						// The stack is removed only when no practice still uses the previous
						// version.
						if (nPracticesByVersion <= 0)
						{
							// Remove stack
							// Stack name is: "jaltaLio-dev-X-X-XXX-XX";
							string strStackName = "jaltaLio-dev-" + strVersion.Replace(".", "-");

							// Mark to remove stack
							Client.UpgradeActions.UpdateStatus(nId, 0, "Stack '" + strStackName + "' will be removed");

							using (var client = new AmazonCloudFormationClient())
							{
								var request = new DeleteStackRequest
								{
									StackName = strStackName
								};
								var response = client.DeleteStack(request);
							}
							// Mark as stack removed
							Client.UpgradeActions.UpdateStatus(nId, 100, "Stack '" + strStackName + "' removed");
						}
					}
				}
			}
			catch (Exception ex)
			{
				// At this point the process is already completed, so update the status of the stack removal.
				Client.UpgradeActions.UpdateStatus(nId, 100, "An error occurred while trying to remove the stack: " + ex.Message);
			}
		}

		/// <summary>
		/// Obtains the version of the database.
		/// </summary>
		/// <param name="nId">the unique id of the upgrade row to perform.</param>
		/// <param name="cancellationToken">cancellation token that could abort the upgrade (not handled yet).</param>
		/// <returns>the version of the database.</returns>
		private DataSet getDatabaseVersion(int nId, CancellationToken cancellationToken)
		{
			Client.UpgradeActions.UpdateStatus(nId, 0, "Get database version starting");

			int intPracticeId = Client.LoggedPracticeId;
			DataSet dsPracticesVersions = Client.PracticesVersions.GetVersionIdByPracticeId(intPracticeId);

			Client.UpgradeActions.UpdateStatus(nId, 100, "Get database version completed");

			return dsPracticesVersions;
		}

		/// <summary>
		/// Updates the database version (practices.version).
		/// </summary>
		/// <param name="nId">the unique id of the upgrade row to perform.</param>
		/// <param name="cancellationToken">cancellation token that could abort the restore (not handled yet).</param>
		private void updateDatabaseVersion(int nId, DataSet dataSet, CancellationToken cancellationToken)
		{
			if (cancellationToken.IsCancellationRequested)
			{
				return;
			}

			Client.UpgradeActions.UpdateStatus(nId, 0, "Database version update starting");

			int intPracticeId = Client.LoggedPracticeId;
			Client.Practices.UpdateVersion(intPracticeId, dataSet);

			Client.UpgradeActions.UpdateStatus(nId, 100, "Database version update completed");
		}

		/// <summary>
		/// Updates the database config (membership user name and password, claer 3rd party ids, etc.)
		/// </summary>
		/// <param name="nId">the unique id of the upgrade row to perform.</param>
		/// <param name="strMembershipUserName">the new membership user name.</param>
		/// <param name="strMembershipPassword">the new membership password.</param>
		/// <param name="bKeepThirdPartyIds">the flag indicating if it should keep 3rd party IDs.</param>
		/// <param name="cancellationToken">cancellation token that could abort the restore (not handled yet).</param>
		private void updateDatabaseConfig(int nId, string strMembershipUserName, string strMembershipPassword, bool bKeepThirdPartyIds, CancellationToken cancellationToken)
		{
			if (cancellationToken.IsCancellationRequested)
			{
				return;
			}

			Client.UpgradeActions.UpdateStatus(nId, 0, "Database config update starting");

			// Reset cache
			Client.JaltaLioCloud.Reset();

			// Update invite urls
			Client.HL7MessageServers.UpdateNewUrlInvite();

			// Membership info
			Client.JaltaLioCloud.UpdateUserNameAndPassword(strMembershipUserName, strMembershipPassword);

			if (!bKeepThirdPartyIds)
			{
				Client.UpgradeActions.UpdateStatus(nId, 50, "Database config update starting");

				// Clear 3rd party ids
				Client.JaltaLioCloud.Clear();
			}

			Client.UpgradeActions.UpdateStatus(nId, 100, "Database config update completed");
		}

		/// <summary>
		/// Resets the flag in all users to use cognito.
		/// </summary>
		/// <param name="nId">the unique id of the upgrade row to perform.</param>
		/// <param name="cancellationToken">cancellation token that could abort the backup (not handled yet).</param>
		private void resetUsersHasCognitoFlag(int nId, CancellationToken cancellationToken)
		{
			if (cancellationToken.IsCancellationRequested)
			{
				return;
			}

			Client.UpgradeActions.UpdateStatus(nId, 0, "Users HasCognito update starting");

			DataRow row = Client.Users.GetById(1);

			if (row != null)
			{
				// The flag is reset only when the users table has this column, so databases
				// without it pass through unchanged.
				if (row.Table.Columns.Contains("hascognito"))
				{ 
					// Reset flag to use cognito
					Client.Users.ResetHasCognitoFlag();
				}
			}

			Client.UpgradeActions.UpdateStatus(nId, 100, "Users HasCognito update completed");
		}

		/// <summary>
		/// Resets the flag in all users to send emails.
		/// </summary>
		/// <param name="nId">the unique id of the upgrade row to perform.</param>
		/// <param name="cancellationToken">cancellation token that could abort the backup (not handled yet).</param>
		private void resetUsersHasEmailFlag(int nId, CancellationToken cancellationToken)
		{
			if (cancellationToken.IsCancellationRequested)
			{
				return;
			}

			Client.UpgradeActions.UpdateStatus(nId, 0, "Users HasEmailSending update starting");

			DataRow row = Client.Users.GetById(1);

			if (row != null)
			{
				if (row.Table.Columns.Contains("hasemailsending"))
				{
					// Reset flag to send emails
					Client.Users.ResetHasEmailSendingFlag();
				}
			}

			Client.UpgradeActions.UpdateStatus(nId, 100, "Users HasEmailSending update completed");
		}

        /// <summary>
        /// Resets the flag haveuserregistration in all users.
        /// </summary>
        /// <param name="nId">the unique id of the upgrade row to perform.</param>
        /// <param name="cancellationToken">cancellation token that could abort the backup (not handled yet).</param>
        private void resetHasUserRegistrationFlag(int nId, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            Client.UpgradeActions.UpdateStatus(nId, 0, "Users HasUserRegistration update starting");

            DataRow row = Client.Users.GetById(1);

            if (row != null)
            {
                if (row.Table.Columns.Contains("HasUserRegistration"))
                {
                    // Reset flag to HasUserRegistration
                    Client.Users.ResetHasUserRegistration();
                }
            }

            Client.UpgradeActions.UpdateStatus(nId, 100, "Users HasUserRegistration update completed");
        }

		/// <summary>
		/// Creates a zip file.
		/// </summary>
		/// <param name="nId">the unique id of the upgrade row to perform.</param>
		/// <param name="fileName">the file to zip.</param>
		/// <param name="cancellationToken">cancellation token that could abort the backup (not handled yet).</param>
		/// <returns>the name of the zip file created (physic path).</returns>
		private string zipFile(int nId, string fileName, CancellationToken cancellationToken)
		{
			if (cancellationToken.IsCancellationRequested)
			{
				return null;
			}

			Client.UpgradeActions.UpdateStatus(nId, 0, "Zip starting");

			// Create file
			using (ZipFile zip = new ZipFile())
			{
				int progressStep = -1;
				int progressStepSize = 10;

				// Create file
				string zipName = fileName + ".zip";

				// Add file
				zip.AddFile(fileName, "");
				zip.UseZip64WhenSaving = Zip64Option.AsNecessary;

				// Set up the progress
				zip.SaveProgress += (sender, e) =>
				{
					int progress = -1;
					// When the total is 0, progress stays at -1 and no progress status is written.
					if (e.TotalBytesToTransfer > 0)
					{
						progress = (int)((e.BytesTransferred * 100) / e.TotalBytesToTransfer);
					}

					// Only update each frProgressStepSize % progression
					if (progress > progressStep)
					{
						string progressMessage = string.Format("Zip running, bytes {0} of {1}", e.BytesTransferred, e.TotalBytesToTransfer);
						Client.UpgradeActions.UpdateStatus(nId, progress, progressMessage);

						progressStep = progress + progressStepSize;
						progressStep = progressStep - (progressStep % progressStepSize);
						progressStep--;
					}

					// Cancel backup if requested
					if (cancellationToken.IsCancellationRequested)
					{
						e.Cancel = true;
					}
				};

				// Zip to file
				zip.Save(zipName);

				// Delete original
				File.Delete(fileName);

				Client.UpgradeActions.UpdateStatus(nId, 100, "Zip completed '" + zipName + "'");
				return zipName;
			}
		}

		/// <summary>
		/// Unzip the file.
		/// </summary>
		/// <param name="nId">the unique id of the upgrade row to perform.</param>
		/// <param name="fileName">the file to zip.</param>
		/// <param name="cancellationToken">cancellation token that could abort the backup (not handled yet).</param>
		/// <returns>the name of the unzipped file created (physic path).</returns>
		private string unzipFile(int nId, string fileName, CancellationToken cancellationToken)
		{
			if (cancellationToken.IsCancellationRequested)
			{
				return null;
			}

			Client.UpgradeActions.UpdateStatus(nId, 0, "Unzip starting");

			// Target file
			string unzipName = fileName.Replace(".sql.zip", ".sql");

			// Create file
			using (ZipFile zip = ZipFile.Read(fileName))
			{
				int progressStep = -1;
				int progressStepSize = 10;

				// Set up the progress
				zip.ExtractProgress += (sender, e) =>
				{
					int progress = -1;
					if (e.TotalBytesToTransfer > 0)
					{
						progress = (int)((e.BytesTransferred * 100) / e.TotalBytesToTransfer);
					}

					// Only update each frProgressStepSize % progression
					if (progress > progressStep)
					{
						string progressMessage = string.Format("Unzip running, bytes {0} of {1}", e.BytesTransferred, e.TotalBytesToTransfer);
						Client.UpgradeActions.UpdateStatus(nId, progress, progressMessage);

						progressStep = progress + progressStepSize;
						progressStep = progressStep - (progressStep % progressStepSize);
						progressStep--;
					}

					// Cancel backup if requested
					if (cancellationToken.IsCancellationRequested)
					{
						e.Cancel = true;
					}
				};

				// Extract file
				using (var unzip = File.Create(unzipName))
				{
					zip[0].Extract(unzip);
				}
			}

			// Delete original
			File.Delete(fileName);

			Client.UpgradeActions.UpdateStatus(nId, 100, "Unzip completed '" + fileName + "'");
			return unzipName;
		}

		/// <summary>
		/// Uploads the database backup to storage.
		/// </summary>
		/// <param name="nId">the unique id of the upgrade row to perform.</param>
		/// <param name="zipFileName">the zip file name (local).</param>
		/// <param name="backupStoragePath">the target backup storage path.</param>
		/// <param name="cancellationToken">cancellation token that could abort the backup (not handled yet).</param>
		private void uploadDatabaseBackup(int nId, string zipFileName, string backupStoragePath, CancellationToken cancellationToken)
		{
			if (cancellationToken.IsCancellationRequested)
			{
				return;
			}
         
			// Determine targets
			int intUploadPartSize = 5 * 1024 * 1024; // Fixed to 5 mb
			string targetPath = backupStoragePath + "database.sql.zip";

			// Using a boolean to determine if everything completed as expected or if we need to abort the operation
			bool completed = false;
			string uploadId = null;

			List<string> checkSums = new List<string>();
			try
			{ 
				Client.UpgradeActions.UpdateStatus(nId, 0, "Upload database backup starting");

				// Start the backup process
				UploadPartInitiateRequest requestInitiate = new UploadPartInitiateRequest
				{
					Path = targetPath
				};

				uploadId = Client.StorageClient.UploadPartInitiate(requestInitiate).UploadId;

				// Open as file
				FileInfo fi = new FileInfo(zipFileName);
				using (FileStream fs = fi.OpenRead())
				{ 
					int intPartNumber = 0;
					bool bIsLastPart = false;
					int progressStep = -1;
					int progressStepSize = 10;

					int intCount = 0;
					byte[] bytes = new byte[intUploadPartSize];

					do 
					{
						intPartNumber++;

						// Read part
						intCount = fs.Read(bytes, 0, intUploadPartSize);
						// A short read marks the last part, and the buffer is trimmed to the bytes
						// actually read.
						bIsLastPart = intCount != intUploadPartSize;
			
						// Last part of the file
						if (bIsLastPart)
						{
							bytes = bytes.Take(intCount).ToArray();
						}

						// Check progress
						int progress = (int)((fs.Position * 100) / fi.Length);
						if (progress > progressStep)
						{
							string progressMessage = string.Format("Upload database backup running, bytes {0} of {1}", fs.Position, fi.Length);
							Client.UpgradeActions.UpdateStatus(nId, progress, progressMessage);

							progressStep = progress + progressStepSize;
							progressStep = progressStep - (progressStep % progressStepSize);
							progressStep--;
						}
					
						// Upload part
						UploadPartRequest request = new UploadPartRequest
						{
							Path = targetPath, 
							UploadId = uploadId, 
							PartNumber = intPartNumber, 
							PartBytes = bytes, 
							IsLastPart = bIsLastPart
						};

						UploadPartResponse response = Client.StorageClient.UploadPart(request);
						checkSums.Add(response.CheckSum);
					}
					while(!cancellationToken.IsCancellationRequested && !bIsLastPart);
				}

				// Stop the backup process
				UploadPartCompleteRequest requestComplete = new UploadPartCompleteRequest
				{
					Path = targetPath, 
					UploadId = uploadId, 
					CheckSums = checkSums.ToArray()
				};
				Client.StorageClient.UploadPartComplete(requestComplete);

				Client.UpgradeActions.UpdateStatus(nId, 100, "Upload database backup completed '" + targetPath + "'");
				completed = true;
			}
			finally 
			{
				// If any step fails, the multipart upload is aborted. The local zip file is always
				// deleted, even on failure.
				if (!completed)
				{
					// Abort the backup process
					if (uploadId != null)
					{
						UploadPartAbortRequest request = new UploadPartAbortRequest
						{
							Path = targetPath, 
							UploadId = uploadId
						};
						Client.StorageClient.UploadPartAbort(request);
					}
				}

				// Delete the backup file
				File.Delete(zipFileName);
			}
		}

		/// <summary>
		/// Downloads the database backup from storage.
		/// </summary>
		/// <param name="nId">the unique id of the upgrade row to perform.</param>
		/// <param name="backupStoragePath">the target backup storage path.</param>
		/// <param name="cancellationToken">cancellation token that could abort the backup (not handled yet).</param>
		/// <returns>the name of the file downloaded (physic path).</returns>
		private string downloadDatabaseBackup(int nId, string backupStoragePath, CancellationToken cancellationToken)
		{
			if (cancellationToken.IsCancellationRequested)
			{
				return null;
			}

			Client.UpgradeActions.UpdateStatus(nId, 0, "Download database backup starting");

			string sourcePath = backupStoragePath + "database.sql.zip";

            // Get temporary file to write the backup
            var appFolderName = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "JaltaLio");
            System.IO.Directory.CreateDirectory(appFolderName);
            string tempFileName = System.IO.Path.Combine(appFolderName, System.IO.Path.GetRandomFileName()) + ".sql.zip";

			// Download to temporary file
			FileInfo fi = new FileInfo(tempFileName);
			using (FileStream fs = fi.Create())
			{
				DownloadRequest request = new DownloadRequest 
				{
					StorageFolder = StorageFolder.Database,
					Path = sourcePath, 
					Stream = fs
				};
				Client.StorageClient.Download(request);
			}

			Client.UpgradeActions.UpdateStatus(nId, 100, "Download database backup completed '" + sourcePath + "'");
			return tempFileName;
		}

		/// <summary>
		/// Backups the storage.
		/// </summary>
		/// <param name="nId">the unique id of the upgrade row to perform.</param>
		/// <param name="backupStoragePath">the target backup storage path.</param>
		/// <param name="backupTimestamp">the time to indicate which files previous to this time should be backed up.</param>
		/// <param name="cancellationToken">cancellation token that could abort the backup (not handled yet).</param>
		private void backupStorage(int nId, string backupStoragePath, DateTime backupTimestamp, CancellationToken cancellationToken)
		{
			if (cancellationToken.IsCancellationRequested)
			{
				return;
			}

			Client.UpgradeActions.UpdateStatus(nId, 0, "Storage backup starting");

			string targetPath = backupStoragePath +  "storage.txt";            
			// Example contents: folder=x/;timestamp=20240131142500. restoreStorageFromBackup
			// parses this file to pick object versions from before that time.
			string contents = string.Format("folder={0};timestamp={1:yyyyMMddHHmmss}", Client.StorageClient.GetPracticePath(), backupTimestamp);

			// Upload file
			UploadRequest request = new UploadRequest
			{
				StorageFolder = StorageFolder.Database,
				Path = targetPath,
				Bytes = Encoding.ASCII.GetBytes(contents)
			};
			Client.StorageClient.Upload(request);

			Client.UpgradeActions.UpdateStatus(nId, 100, "Storage backup completed '" + backupStoragePath  + "'");
		}		

		/// <summary>
		/// Restore the storage from a base datatable.
		/// </summary>
		/// <param name="nId">the unique id of the upgrade row to perform.</param>
		/// <param name="retoreStoragePath">the storage path to restore.</param>
		/// <param name="cancellationToken">cancellation token that could abort the backup (not handled yet).</param>
		private void restoreStorageFromBaseDatabase(int nId, string retoreStoragePath, CancellationToken cancellationToken)
		{
			if (cancellationToken.IsCancellationRequested)
			{
				return;
			}

			Client.UpgradeActions.UpdateStatus(nId, 0, "Storage restore from base database starting");

			int progressStep = -1;
			int progressStepSize = 10;

			// Get all files in the base database
			GetListRequest request = new GetListRequest
			{
				Path = retoreStoragePath
			};

			GetListResponse response = Client.StorageClient.GetList(request);
			int total = response.Paths.Length;
			var paths = response.Paths;

			var tasks = new List<Task>();

			// All storage
			for (int i = 0; i < total; i++)
			{
				int progress = (i * 100) / total;

				// Only update each 10% progression
				if (progress > progressStep)
				{
					string progressMessage = string.Format("Storage restore from base database running, object {0} of {1}", i, total);
					Client.UpgradeActions.UpdateStatus(nId, progress, progressMessage);

					progressStep = progress + progressStepSize;
					progressStep = progressStep - (progressStep % progressStepSize);
					progressStep--;
				}

				string strPath = paths[i];

				// Dont restore special files
				if ((strPath == "database.sql.zip") || (strPath == "storage.txt"))
				{
					continue;
				}

				// Copy
				CopyRequest request2 = new CopyRequest
				{
					SourcePath = retoreStoragePath + strPath,
					TargetPath = strPath
				};
                var obj = request2;
                var t = Task.Factory.StartNew<CopyResponse>(() => { return Client.StorageClient.Copy(obj); });
                tasks.Add(t);

				// Copies run in batches of up to 500 concurrent tasks. Each batch is awaited
				// before the next starts, which bounds the number of pending requests.
				if (tasks.Count >= 500)
				{
					Task.WhenAll(tasks).Wait();
					tasks.Clear();
				}
			}

			// Full restore
			if (tasks.Count > 0)
			{
				Task.WhenAll(tasks).Wait();
				tasks.Clear();
			}

			Client.UpgradeActions.UpdateStatus(nId, 100, "Storage restore from base database completed '" + retoreStoragePath + "'");
		}

		/// <summary>
		/// Restores the storage from a backup.
		/// </summary>
		/// <param name="nId">the unique id of the upgrade row to perform.</param>
		/// <param name="retoreStoragePath">the storage path to restore.</param>
		/// <param name="cancellationToken">cancellation token that could abort the backup (not handled yet).</param>
		private void restoreStorageFromBackup(int nId, string retoreStoragePath, CancellationToken cancellationToken)
		{
			if (cancellationToken.IsCancellationRequested)
			{
				return;
			}

			Client.UpgradeActions.UpdateStatus(nId, 0, "Storage restore from backup starting, reading parameters");

			// Read storage parameters
			DownloadRequest request = new DownloadRequest
			{
				StorageFolder = StorageFolder.Database,
				Path = retoreStoragePath + "storage.txt"
			};
			DownloadResponse response = Client.StorageClient.Download(request);

			string strParams = Encoding.ASCII.GetString(response.Bytes);
			string folder = strParams.Split(';').Where(s => s.StartsWith("folder=")).Select(s => s.Replace("folder=", "")).FirstOrDefault();
			// The timestamp is written without a zone but comes from UtcNow. It is parsed back as
			// the same wall-clock value.
			DateTime timestamp = strParams.Split(';').Where(s => s.StartsWith("timestamp=")).Select(s => DateTime.ParseExact(s.Replace("timestamp=", ""), "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture)).FirstOrDefault();

			if (cancellationToken.IsCancellationRequested)
			{
				return;
			}
			Client.UpgradeActions.UpdateStatus(nId, 0, "Storage restore from backup starting, getting list");

			int progressStep = -1;
			int progressStepSize = 10;

			// Get all files in the base database
			GetVersionsRequest request2 = new GetVersionsRequest
			{
				Path = ">" + folder,
				ModifiedBefore = timestamp
			};

			GetVersionsResponse response2 = Client.StorageClient.GetVersions(request2);
			int total = response2.Details.Length;

			var tasks = new List<Task>();

			// All storage
			for (int i = 0; i < total; i++)
			{
				int progress = (i * 100) / total;

				// Only update each 10% progression
				if (progress > progressStep)
				{
					string progressMessage = string.Format("Storage full restore running, object {0} of {1}", i, total);
					Client.UpgradeActions.UpdateStatus(nId, progress, progressMessage);

					progressStep = progress + progressStepSize;
					progressStep = progressStep - (progressStep % progressStepSize);
					progressStep--;
				}

				string strPath = response2.Details[i].Path;
				string strVersionId = response2.Details[i].VersionId;
				bool bDeleted = response2.Details[i].Deleted;

				// Dont restore deleted files
				if ((strPath == "database.sql.zip") || (strPath == "storage.txt") || bDeleted)
				{
					continue;
				}

				// Copy
				CopyRequest request3 = new CopyRequest
				{
					SourcePath = ">" + folder + strPath, 
					SourceVersion = strVersionId, 
					TargetPath = strPath
				};
                var obj = request3;
                var t = Task.Factory.StartNew(() => { return Client.StorageClient.Copy(obj); });
                tasks.Add(t);

                if (tasks.Count >= 500)
				{
					Task.WhenAll(tasks).Wait();
					tasks.Clear();
				}
			}

			// Full restore
			if (tasks.Count > 0)
			{
				Task.WhenAll(tasks).Wait();
				tasks.Clear();
			}

			Client.UpgradeActions.UpdateStatus(nId, 100, "Storage full restore completed '" + retoreStoragePath + "'");
		}

		/// <summary>
		/// Restore storage backup to a specific time (rollback).
		/// </summary>
		/// <param name="nId">the unique id of the upgrade row to perform.</param>
		/// <param name="backupTimestamp">the time to indicate to restore (storage) before this date is performed.</param>
		/// <param name="cancellationToken">cancellation token that could abort the backup (not handled yet).</param>
		private void restoreStorageRollback(int nId, DateTime backupTimestamp, CancellationToken cancellationToken)
		{
			if (cancellationToken.IsCancellationRequested)
			{
				return;
			}

			Client.UpgradeActions.UpdateStatus(nId, 0, "Storage rollback restore starting");

			int progressStep = -1;
			int progressStepSize = 10;

			// Get all files in the base database
			GetVersionsRequest request2 = new GetVersionsRequest
			{
				Path = "",
				ModifiedAfter = backupTimestamp
			};

			GetVersionsResponse response2 = Client.StorageClient.GetVersions(request2);
			int total = response2.Details.Length;
			var tasks = new List<Task>();

			// All storage
			for (int i = 0; i < total; i++)
			{
				int progress = (i * 100) / total;

				// Only update each 10% progression
				if (progress > progressStep)
				{
					string progressMessage = string.Format("Storage rollback restore running, object {0} of {1}", i, total);
					Client.UpgradeActions.UpdateStatus(nId, progress, progressMessage);

					progressStep = progress + progressStepSize;
					progressStep = progressStep - (progressStep % progressStepSize);
					progressStep--;
				}

				string strPath = response2.Details[i].Path;
				string strVersionId = response2.Details[i].VersionId;

				// Dont restore special files or not versioned
				if ((strPath == "database.sql.zip") || (strPath == "storage.txt"))
				{
					continue;
				}

				// If not version, the file doesn't exists
				if (strVersionId == null)
				{
					// Remove
					RemoveRequest request3 = new RemoveRequest
					{
						Path = strPath
					};
                    var dataStorage = request3;
                    var t = Task.Factory.StartNew<RemoveResponse>(() => { return Client.StorageClient.Remove(dataStorage); });
                    tasks.Add(t);
				}
				else
				{
					// Copy
					CopyRequest request3 = new CopyRequest
					{
						SourcePath = strPath, 
						SourceVersion = strVersionId, 
						TargetPath = strPath
					};
                    var dataStorage = request3;
                    var t = Task.Factory.StartNew(() => { return Client.StorageClient.Copy(dataStorage); });
                    tasks.Add(t);
				}

				if (tasks.Count >= 500)
				{
					Task.WhenAll(tasks).Wait();
					tasks.Clear();
				}
			}

			// Rollback
			if (tasks.Count > 0)
			{
				Task.WhenAll(tasks).Wait();
				tasks.Clear();
			}

			Client.UpgradeActions.UpdateStatus(nId, 100, "Storage rollback restore completed");
		}

		/// <summary>
		/// Deletes all storage.
		/// </summary>
		/// <param name="nId">the unique id of the upgrade row to perform.</param>
		/// <param name="cancellationToken">cancellation token that could abort the backup (not handled yet).</param>
		private void deleteStorage(int nId, CancellationToken cancellationToken)
		{
			if (cancellationToken.IsCancellationRequested)
			{
				return;
			}

			Client.UpgradeActions.UpdateStatus(nId, 0, "Storage delete starting");

			int progressStep = -1;
			int progressStepSize = 10;

			// Get all files in the base database
			GetListRequest request = new GetListRequest
			{
				Path = ""
			};

			GetListResponse response = Client.StorageClient.GetList(request);
			int total = response.Paths.Length;
			var paths = response.Paths;

			var tasks = new List<Task<RemoveResponse>>();

			// All storage
			for (int i = 0; i < total; i++)
			{
				int progress = (i * 100) / total;

				// Only update each 10% progression
				if (progress > progressStep)
				{
					string progressMessage = string.Format("Storage delete running, object {0} of {1}", i, total);
					Client.UpgradeActions.UpdateStatus(nId, progress, progressMessage);

					progressStep = progress + progressStepSize;
					progressStep = progressStep - (progressStep % progressStepSize);
					progressStep--;
				}

				string strPath = paths[i];

				// Delete
				RemoveRequest request2 = new RemoveRequest
				{
					Path = strPath, 
					IgnoreThumbnails = true
				};
                var dataStorage = request2;
                var t = Task.Factory.StartNew<RemoveResponse>(() => { return Client.StorageClient.Remove(dataStorage); });
                tasks.Add(t);

                if (tasks.Count >= 500)
                {
                    Task.WhenAll(tasks).Wait();
                    tasks.Clear();
                }
			}

            // Delete
            if (tasks.Count > 0)
            {
                Task.WhenAll(tasks).Wait();
                tasks.Clear();
            }

			Client.UpgradeActions.UpdateStatus(nId, 100, "Storage delete completed");
		}

		/// <summary>
		/// Upgrades the storage, mainly to regenerate the tables in the storage.
		/// </summary>
		/// <param name="nId">the unique id of the upgrade row to perform.</param>
		/// <param name="cancellationToken">cancellation token that could abort the backup (not handled yet).</param>
		private void upgradeStorage(int nId, CancellationToken cancellationToken, string version)
		{
			if (cancellationToken.IsCancellationRequested)
			{
				return;
			}

			Client.UpgradeActions.UpdateStatus(nId, 0, "Storage upgrade starting");
            
            // Regenerate (upgrade) any system tables in the storage, if needed
            this.Client.UpgradeStorageSystemTables(null, null, version);
			
			Client.UpgradeActions.UpdateStatus(nId, 100, "Storage upgrade completed");
		}


		/// <summary>
		/// Updates the insurance plans that have the labcorppayercode null or empty with the corresponding values in the labcorp payer.
		/// </summary>
		private void UpdateInsurancePlans()
		{
			// Get the codes of the insurance plans
			List<string> ids = Client.InsurancePlans.GetCodes();

			if (ids.Count > 0)
			{
				// Get the labcorp payer codes
				DataTable dt = Client.Payers.GetLabCorpPayerCodesByIds(ids);

				if (dt.Rows.Count > 0)
				{
					// Update
					foreach (DataRow row in dt.Rows)
					{
						string payerId = Convert.ToString(row["PayerId"]);
						string labcorpPayerCode = Convert.ToString(row["LabCorpPayerCode"]);
						Client.InsurancePlans.UpdateLabcorpPayerCode(payerId, labcorpPayerCode);
					}

					// Update cache
					Client.DataSetCaching.Update("InsurancePlans");
					// The cache client is optional, hence the null-conditional call.
					Client.CacheClient?.ClearCache("InsurancePlans");
				}
			}
		}

		/// <summary>
		/// Clears catalog in the booking service
		/// </summary>
		/// <param name="nId">the row id</param>
		/// <param name="cancellationToken">cancellation token</param>
		private void clearCatalogsBookingService(int nId, CancellationToken cancellationToken)
		{
			try
			{
				Client.UpgradeActions.UpdateStatus(nId, 0, "Clear Catalogs Booking Service starting");

				Client.BookingServiceInterface.ClearCatalogsRequest(Client.LoggedPracticeMembershipUserName);

				// Mark update to run
				Client.ConfigMyAppointmentNOW.UpdateOnlineBookingLastSynched(new DateTime(2000, 1, 1));

				Client.UpgradeActions.UpdateStatus(nId, 100, "Clear Catalogs Booking Service completed");
			}
			catch (Exception ex)
			{
				logger.Error(ex, Client.LoggedPracticeMembershipUserName + "An error occurred while trying to Clear Catalogs Booking Service. Error: {0}", ex.Message);
				Client.UpgradeActions.UpdateStatus(nId, 100, "Clear Catalogs Booking Service completed with error [" + ex.Message + "]");
			}
		}

		/// <summary>
		/// Copy catalog from a source practice, to the current which initially should be new
		/// </summary>
		/// <param name="nId">the row id</param>
		/// <param name="cancellationToken">cancellation token</param>
		/// <param name="strSourceMembership">the source parctice membership</param>
		private void copyCatalogsBookingService(int nId, CancellationToken cancellationToken, string strSourceMembership)
		{
			try
			{
				Client.UpgradeActions.UpdateStatus(nId, 0, "Copy Catalogs Booking Service starting");

				Client.BookingServiceInterface.CopyCatalogsRequest(strSourceMembership, Client.LoggedPracticeMembershipUserName);

				// Mark update to run
				Client.ConfigMyAppointmentNOW.UpdateOnlineBookingLastSynched(null);

				Client.UpgradeActions.UpdateStatus(nId, 100, "Copy Catalogs Booking Service completed");
			}
			catch (Exception ex)
			{
				logger.Error(ex, Client.LoggedPracticeMembershipUserName + "An error occurred while trying to Copy Catalogs Booking Service. Error: {0}", ex.Message);
				Client.UpgradeActions.UpdateStatus(nId, 100, "Copy Catalogs Booking Service completed with error [" + ex.Message + "]");
			}
		}

		/// <summary>
		/// Load catalogs appointment types, providers and locations.
		/// </summary>
		/// <param name="nId">the row id</param>
		/// <param name="cancellationToken">cancellation token</param>
		/// <param name="clear">clear before run</param>
		public void loadCatalogsBookingService(int nId, CancellationToken cancellationToken, bool clear = false)
		{
			try
			{
				if (cancellationToken.IsCancellationRequested)
				{
					return;
				}

				Client.UpgradeActions.UpdateStatus(nId, 0, "Load Catalogs Booking Service starting");

				// Check run
				DateTime time = Client.ConfigMyAppointmentNOW.GetOnlineBookingLastSynched();
				// Any sync date after the year 2000 means the catalogs were already loaded, so the
				// load is skipped.
				if (time.Year > 2000)
				{
					Client.UpgradeActions.UpdateStatus(nId, 0, "Load Catalogs Booking Service already run or not supported.");
					Client.UpgradeActions.UpdateStatus(nId, 100, "Load Catalogs Booking Service completed");
					return;
				}

				if (clear)
				{
					this.clearCatalogsBookingService(nId, cancellationToken);
				}

				Client.UpgradeActions.UpdateStatus(nId, 14, "Load Catalogs Booking Service - Appointment Types");

				// Appointment Types
				DataSet dataSetEventsTypes = Client.EventType.Get();

				List<object> batch = new List<object>();
				foreach (DataRow row in dataSetEventsTypes.Tables[0].Rows)
				{
					{ 
						var obj =
							new
							{
								ApplicationId = BookingServiceInterface.ApplicationId,
								Practice = this.Client.LoggedPracticeMembershipUserName,
								AppointmentTypeId = Convert.ToInt32(row["EventTypeId"]),
								Code = Convert.ToString(row["Code"]),
								Name = Convert.ToString(row["Name"]),
								PlanningDuration = Convert.ToInt32(row["DefaultDuration"]),
								Online = "",
								IsVideoChat = Convert.ToBoolean(row["telehealth"]),
								Disabled = Convert.ToBoolean(row["Disabled"])
							};

						batch.Add(obj);
					}

					// Records are sent to the booking service in batches of 25, and any remainder
					// is sent after the loop.
					if (batch.Count >= 25)
					{
						if (cancellationToken.IsCancellationRequested)
						{
							return;
						}
						Client.BookingServiceInterface.InsertAppointmentTypeBatchRequest(batch);

						batch.Clear();
					}
				}

				if (batch.Count > 0)
				{
					if (cancellationToken.IsCancellationRequested)
					{
						return;
					}
					Client.BookingServiceInterface.InsertAppointmentTypeBatchRequest(batch);

					batch.Clear();
				}

				Client.UpgradeActions.UpdateStatus(nId, 29, "Load Catalogs Booking Service - Providers");

				// Providers
				DataSet dataSetProviders = Client.Providers.GetForBookingService();

				batch = new List<object>();
				foreach (DataRow row in dataSetProviders.Tables[0].Rows)
				{
					if ((!string.IsNullOrEmpty(Convert.ToString(row["Provider"]))) &&
						(!string.IsNullOrWhiteSpace(Convert.ToString(row["Provider"]))))
					{ 
					{ 
						var obj =
							new
							{
								ApplicationId = BookingServiceInterface.ApplicationId,
								Practice = this.Client.LoggedPracticeMembershipUserName,
								ProviderId = Convert.ToInt32(row["ProviderId"]),
								DisplayName = Convert.ToString(row["Provider"]),
								LastName = Convert.ToString(row["LastName"]),
								FirstName = Convert.ToString(row["FirstName"]),
								Specilty = Convert.ToString(row["Specialty"]), 
								Sex = Convert.ToString(row["Sex"]),
								Photo = Convert.ToString(row["PhotoPath"]).Replace("ProviderPhotos/", ""),
								Disabled = Convert.ToBoolean(row["Disabled"]),
							};

						batch.Add(obj);
					}

					if (batch.Count >= 25)
					{
						if (cancellationToken.IsCancellationRequested)
						{
							return;
						}
						Client.BookingServiceInterface.InsertProviderBatchRequest(batch);

						batch.Clear();
					}
				}
				}

				if (batch.Count > 0)
				{
					if (cancellationToken.IsCancellationRequested)
					{
						return;
					}
					Client.BookingServiceInterface.InsertProviderBatchRequest(batch);

					batch.Clear();
				}

				Client.UpgradeActions.UpdateStatus(nId, 43, "Load Catalogs Booking Service - Locations");

				// Facilities/Locations
				DataSet dataSetFacilities = Client.ServiceFacilities.Get();

				batch = new List<object>();
				foreach (DataRow row in dataSetFacilities.Tables[0].Rows)
				{
					if ((!string.IsNullOrEmpty(Convert.ToString(row["Name"]))) &&
						(!string.IsNullOrWhiteSpace(Convert.ToString(row["Name"]))))
					{ 
						string strAddress = Convert.ToString(row["Address"]);
						string strCity = Convert.ToString(row["City"]);
						string strState = Convert.ToString(row["State"]);
						string strZip = Convert.ToString(row["Zip"]);
						string strZip4 = Convert.ToString(row["Zip4"]);

						string strPhone = Convert.ToString(row["Phone"]);
						// Only an empty phone number or one of exactly 10 characters is sent. Any
						// other length is sent as empty.
						if (((strPhone.Length > 0) && (strPhone.Length < 10)) || (strPhone.Length > 10))
						{
							strPhone = "";
						}

						// Format with Address + City + State + Zip
						StringBuilder sb = new StringBuilder(strAddress);
						if (strCity.Length > 0)
						{
							sb.Append(", " + strCity);
						}
						if (strState.Length > 0)
						{
							sb.Append(", " + strState);
						}
						if (strZip.Length > 0)
						{
							sb.Append(", " + strZip);
						}
						if ((strZip.Length > 0) && (strZip4.Length > 0))
						{
							sb.Append("-" + strZip4);
						}

					{ 
						var row2 =
							new
							{
								// Service facilities
								ApplicationId = BookingServiceInterface.ApplicationId,
								Practice = this.Client.LoggedPracticeMembershipUserName,
								LocationId = Convert.ToInt32(row["ServiceFacilityId"]),
								Name = Convert.ToString(row["Name"]),
								FullAddress = sb.ToString(), 
								Phone = strPhone, 
								Disabled = Convert.ToBoolean(row["Disabled"]), 
								LocationCode = row.Table.Columns.Contains("LocationCode") ? Convert.ToString(row["LocationCode"]) : ""
							};

						batch.Add(row2);
					}


						if (batch.Count >= 25)
						{
							if (cancellationToken.IsCancellationRequested)
							{
								return;
							}
							Client.BookingServiceInterface.InsertLocationBatchRequest(batch);

							batch.Clear();
						}
					}
				}

				if (batch.Count > 0)
				{
					if (cancellationToken.IsCancellationRequested)
					{
						return;
					}
					Client.BookingServiceInterface.InsertLocationBatchRequest(batch);

					batch.Clear();
				}

				// Update merchant
				Client.PayrixMerchants.BookingServiceUpdateHasMerchant();

				// Mark service locations assignments
				Client.EventTypeServiceFacilities.BookingUpdate(0);

				// Mark service resources assignments
				Client.EventTypeResources.BookingUpdate(0);
				
				// Mark update to run
				Client.ConfigMyAppointmentNOW.UpdateOnlineBookingLastSynched();
				Client.Practices.UpdateOnlineBookingLastSynchedAsCurrentDate();

				Client.UpgradeActions.UpdateStatus(nId, 100, "Load Catalogs Booking Service completed");
			}
			catch (Exception ex)
			{
				logger.Error(ex, Client.LoggedPracticeMembershipUserName + ". An error occurred while trying to Load Catalogs Booking Service. Error: {0}", ex.Message);
				Client.UpgradeActions.UpdateStatus(nId, 100, "Load Catalogs Booking Service completed with error [" + ex.Message + "]");
			}
		}

		/// <summary>
		/// Delete a practice from auth.
		/// </summary>
		/// <param name="nId">the row id</param>
		/// <param name="cancellationToken">cancellation token</param>
		/// <param name="strMembershipUserName">the practice to delete from auth</param>
		private void deleteFromAuthService(int nId, CancellationToken cancellationToken, string strMembershipUserName)
		{
			try
			{
				int intNewPracticeId = Client.AuthenticationServiceInterface.GetPracticeIdByByMembershipUserName(strMembershipUserName);
				if (intNewPracticeId > 0)
				{
					Client.AuthenticationServiceInterface.DeletePractice(intNewPracticeId);
				}
				Client.Practices.UpdateAuthenticationLastSynched(new DateTime(2000,1,1));
			}
			catch (Exception ex)
			{
				logger.Error(ex, Client.LoggedPracticeMembershipUserName + "An error occurred while trying to delete practice from Auth service. Error: {0}", ex.Message);
				Client.UpgradeActions.UpdateStatus(nId, 100, "Delete practice from Auth service completed with error [" + ex.Message + "]");
			}
		}
	}
}
