/*
 * Reads and writes partner practice rows, their request limits, lock flag and developer user name,
 * and syncs the referral sources and procedures of interest of the logged-in practice. Each method
 * builds one parameterized SQL string with a dictionary of named values and hands it to the
 * inherited Client: GetDataRow or GetDataTable for reads, GetValue<int> for single Ids, and
 * Execute for writes. Upserts first look a row up and then write: InsertOrUpdatePractice decides
 * by getPracticeById, while SyncSettings decides by getRefSourceId and getProcedureOfInterestId
 * and then runs a disable step over the rows it did not see.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Data access for the shared ramp schema: partner practices, their request limits, and the
    /// referral sources and procedures of interest synced from each practice.
    /// </summary>
    public class Ramp : DataAccessObject, IRamp
    {
        #region Public Methods

        /// <summary>
        /// Finds a practice by developer user name and adds its cluster's two connection string
        /// columns. The query text goes to GetDataRow with the {PracticesPrefix} token still in it,
        /// because this method fills in nothing itself.
        /// </summary>
        public DataRow GetPracticeByDeveloperUserName(string strDeveloperUserName)
        {
            // The two left joins keep the practice row even when it has no cluster mapping. In
            // that case the connection string columns come back null.
            string qry = @"SELECT ramp.Practices.*, dbclusters.ConnectionStringParam, dbclusters.ReadOnlyConnectionStringParam
                            FROM ramp.Practices
                            LEFT JOIN {PracticesPrefix}practices AS pdbcluster ON(pdbcluster.membershipusername = ramp.Practices.membershipusername)
                            LEFT JOIN {PracticesPrefix}dbclusters ON (pdbcluster.dbclusterid = dbclusters.id)
                            WHERE DeveloperUserName = ?DeveloperUserName";
            // Each dictionary key carries the leading question mark and matches its placeholder in
            // the query text exactly. Every parameter set in this class follows the same
            // convention.
            Dictionary<string, object> param = new Dictionary<string, object>
            {
                { "?DeveloperUserName", strDeveloperUserName }
            };
            return Client.GetDataRow(qry, param, null, true);
        }

        /// <summary>
        /// Unlike the developer lookup, this returns only ramp.Practices columns, with no cluster
        /// connection strings.
        /// </summary>
        public DataRow GetPracticeByMembershipUserName(string strMembershipUserName)
        {
            string qry = "SELECT * FROM ramp.Practices WHERE MembershipUserName = ?MembershipUserName";
            Dictionary<string, object> param = new Dictionary<string, object>
            {
                { "?MembershipUserName", strMembershipUserName }
            };
            return Client.GetDataRow(qry, param, null, true);
        }

        /// <summary>
        /// Has no WHERE clause, so every practice comes back, including disabled or locked ones,
        /// with only Id and MembershipUserName.
        /// </summary>
        public DataTable GetPractices()
        {
            string qry = "SELECT Id, MembershipUserName FROM ramp.Practices";
            return Client.GetDataTable(qry, null, null, true);
        }

        /// <summary>
        /// Thin public wrapper over the private lookup, which InsertOrUpdatePractice also uses to
        /// choose between insert and update.
        /// </summary>
        public DataRow GetPracticeById(int nId)
        {
            return getPracticeById(nId);
        }

        /// <summary>
        /// The Id is supplied by the caller, not generated. An existing row with that Id is
        /// overwritten, otherwise one is inserted with it. The check and the write are separate
        /// statements.
        /// </summary>
        public void InsertOrUpdatePractice(int nId, string strPracticeName, string strMembershipUserName, bool bDisabled)
        {
            // A null row sends the caller's Id to an insert. Any returned row leads to an update
            // of Name, MembershipUserName and Disabled.
            if (getPracticeById(nId) == null)
            {
                insertPractice(nId, strPracticeName, strMembershipUserName, bDisabled);
            }
            else
            {
                updatePractice(nId, strPracticeName, strMembershipUserName, bDisabled);
            }
        }

        /// <summary>
        /// Sets only DeveloperUserName, the value that GetPracticeByDeveloperUserName later matches
        /// on. An Id with no row makes the UPDATE affect nothing.
        /// </summary>
        public void UpdatePracticeDeveloperUserName(int nId, string strDeveloperUserName)
        {
            string qry = "UPDATE ramp.Practices SET DeveloperUserName = ?developerUserName WHERE Id = ?id";
            Dictionary<string, object> param = new Dictionary<string, object>
            {
                { "?id", nId },
                { "?developerUserName", strDeveloperUserName }
            };
            Client.Execute(qry, param, DataAccessObject.DEFAULT_TIMEOUT, false, null, true);
        }

        /// <summary>
        /// Writes the three limit values and derives NoRequestLimitDate from the first two.
        /// nRequestLimitSeconds is stored but plays no part in that date.
        /// </summary>
        public void UpdatePracticeRequestLimits(int nId, int nRequestLimit, int nRampRequestLimitHours, int nRequestLimitSeconds)
        {
            string qry = @"UPDATE ramp.Practices SET 
                                RequestLimit = ?requestLimit,
                                RequestLimitHours = ?requestLimitHours,
                                RequestLimitSeconds = ?requestLimitSeconds,
                                NoRequestLimitDate = ?noRequestLimitDate
                                WHERE Id = ?id";
            Dictionary<string, object> param = new Dictionary<string, object>
            {
                { "?id", nId },
                { "?requestLimit", nRequestLimit },
                { "?requestLimitHours", nRampRequestLimitHours },
                { "?requestLimitSeconds", nRequestLimitSeconds },
                { "?noRequestLimitDate", nRequestLimit == 1 ? DateTime.Now.AddHours(nRampRequestLimitHours) : new DateTime(2000, 1, 1) }
            };
            Client.Execute(qry, param, DataAccessObject.DEFAULT_TIMEOUT, false, null, true);
        }

        /// <summary>
        /// Here the caller supplies the date directly, and the hours and seconds columns keep their
        /// current values.
        /// </summary>
        public void UpdatePracticeRequestLimitById(int nId, int nRequestLimit, DateTime dtNoRequestLimitDate)
        {
            string qry = @"UPDATE ramp.Practices SET 
                                RequestLimit = ?RequestLimit,
                                NoRequestLimitDate = ?NoRequestLimitDate
                                WHERE Id = ?Id";
            Dictionary<string, object> param = new Dictionary<string, object>
            {
                { "?RequestLimit", nRequestLimit },
                { "?NoRequestLimitDate", dtNoRequestLimitDate },
                { "?Id", nId }

            };
            Client.Execute(qry, param, DataAccessObject.DEFAULT_TIMEOUT, false, null, true);
        }

        /// <summary>
        /// Sets only LockUser. The other limit columns are unchanged, and an unknown Id updates no
        /// row.
        /// </summary>
        public void UpdatePracticeLockUserById(int nId, bool bLockUser)
        {
            string qry = @"UPDATE ramp.Practices SET LockUser = ?LockUser WHERE Id = ?Id";
            Dictionary<string, object> param = new Dictionary<string, object>
            {
                { "?LockUser", bLockUser },
                { "?Id", nId }

            };
            Client.Execute(qry, param, DataAccessObject.DEFAULT_TIMEOUT, false, null, true);
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// This returns the Id as read by GetValue&lt;int&gt;; what it gives when no practice
        /// matches depends on GetValue.
        /// </summary>
        private int getPracticeIdByMembershipUserName(string membershipUserName)
        {
            // SyncSettings uses this Id as the PracticeId for every lookup, insert, update and
            // disable step it runs.
            string qry = "SELECT Id FROM ramp.Practices WHERE MembershipUserName = ?membershipUserName";
            Dictionary<string, object> param = new Dictionary<string, object>
            {
                { "?membershipUserName", membershipUserName }
            };
            return Client.GetValue<int>(qry, param, null, true);
        }

        /// <summary>
        /// Returns the result of Execute unchanged, which SyncSettings stores as the row's Id.
        /// SyncSettings always passes false for disabled.
        /// </summary>
        private int insertRefSource(int practiceId, int refSourceId, int refSourceObjId, string name, bool disabled)
        {
            string qry = "INSERT INTO ramp.RefSources (PracticeId, RefSourceId, RefSourceObjId, Name, Disabled) VALUES (?practiceId, ?refSourceId, ?refSourceObjId, ?name, ?disabled)";
            Dictionary<string, object> param = new Dictionary<string, object>
            {
                { "?practiceId", practiceId },
                { "?refSourceId", refSourceId },
                { "?refSourceObjId", refSourceObjId },
                { "?name", name },
                { "?disabled", disabled }
            };
            return Client.Execute(qry, param, DataAccessObject.DEFAULT_TIMEOUT, false, null, true);
        }

        /// <summary>
        /// Rewrites every column of the row with this table Id, including the key columns, with the
        /// same values SyncSettings found it by. In effect only Name and Disabled can change.
        /// </summary>
        private void updateRefSource(int id, int practiceId, int refSourceId, int refSourceObjId, string name, bool disabled)
        {
            string qry = "UPDATE ramp.RefSources SET PracticeId = ?practiceId, RefSourceId = ?refSourceId, RefSourceObjId = ?refSourceObjId, Name = ?name, Disabled = ?disabled WHERE Id = ?id";
            Dictionary<string, object> param = new Dictionary<string, object>
            {
                { "?practiceId", practiceId },
                { "?refSourceId", refSourceId },
                { "?refSourceObjId", refSourceObjId },
                { "?name", name },
                { "?disabled", disabled },
                { "?id", id }
            };
            Client.Execute(qry, param, DataAccessObject.DEFAULT_TIMEOUT, false, null, true);
        }

        /// <summary>
        /// A referral source is identified by practice, source and item together. SyncSettings
        /// compares the result with zero to choose between update and insert.
        /// </summary>
        private int getRefSourceId(int practiceId, int refSourceId, int refSourceObjId)
        {
            string qry = "SELECT Id FROM ramp.RefSources WHERE PracticeId = ?practiceId AND RefSourceId = ?refSourceId AND RefSourceObjId = ?refSourceObjId";
            Dictionary<string, object> param = new Dictionary<string, object>
            {
                { "?practiceId", practiceId },
                { "?refSourceId", refSourceId },
                { "?refSourceObjId", refSourceObjId }
            };
            return Client.GetValue<int>(qry, param, null, true);
        }

        private void disableRefSources(int practiceId, List<int> ids)
        {
            // The list placeholder takes the whole list of kept ids. With an empty list the NOT IN
            // clause is removed, so every referral source of the practice is disabled.
            string qry = "UPDATE ramp.RefSources SET Disabled = 1 WHERE PracticeId = ?PracticeId AND Id NOT IN (??ids)";
            // SyncSettings always passes a list, which may be empty.
            if (ids.Count == 0)
            {
                // The Replace text must match the query exactly, leading space included. If the
                // query changes, this string must change with it, or the empty list stays bound to
                // the placeholder.
                qry = qry.Replace(" AND Id NOT IN (??ids)", "");
            }
            Dictionary<string, object> param = new Dictionary<string, object>
            {
                { "?PracticeId", practiceId },
                { "??ids", ids }
            };
            // Rows whose Ids are in the list are not touched here, so their Disabled value is the
            // one the upsert just wrote. Rows already disabled simply stay disabled.
            Client.Execute(qry, param, DataAccessObject.DEFAULT_TIMEOUT, false, null, true);
        }

        private int insertProcedureOfInterest(int practiceId, int procedureOfInterestId, string name, bool disabled)
        {
            // The incoming procedure id goes into ProcedureCategoryId. The insert names no Id
            // column.
            string qry = "INSERT INTO ramp.ProcedureOfInterests (PracticeId, ProcedureCategoryId, Name, Disabled) VALUES (?practiceId, ?procedureOfInterestId, ?name, ?disabled)";
            Dictionary<string, object> param = new Dictionary<string, object>
            {
                { "?practiceId", practiceId },
                { "?procedureOfInterestId", procedureOfInterestId },
                { "?name", name },
                { "?disabled", disabled }
            };
            return Client.Execute(qry, param, DataAccessObject.DEFAULT_TIMEOUT, false, null, true);
        }

        private void updateProcedureOfInterest(int id, int practiceId, int procedureOfInterestId, string name, bool disabled)
        {
            // Like updateRefSource, this rewrites all columns by table Id, so only Name and
            // Disabled actually change during a sync.
            string qry = "UPDATE ramp.ProcedureOfInterests SET PracticeId = ?practiceId, ProcedureCategoryId = ?procedureOfInterestId, Name = ?name, Disabled = ?disabled WHERE Id = ?id";
            Dictionary<string, object> param = new Dictionary<string, object>
            {
                { "?practiceId", practiceId },
                { "?procedureOfInterestId", procedureOfInterestId },
                { "?name", name },
                { "?disabled", disabled },
                { "?id", id }
            };
            Client.Execute(qry, param, DataAccessObject.DEFAULT_TIMEOUT, false, null, true);
        }

        private int getProcedureOfInterestId(int practiceId, int procedureOfInterestId)
        {
            // The key here is two columns, practice and ProcedureCategoryId, where referral
            // sources use three.
            string qry = "SELECT Id FROM ramp.ProcedureOfInterests WHERE PracticeId = ?practiceId AND ProcedureCategoryId = ?procedureOfInterestId";
            Dictionary<string, object> param = new Dictionary<string, object>
            {
                { "?practiceId", practiceId },
                { "?procedureOfInterestId", procedureOfInterestId }
            };
            return Client.GetValue<int>(qry, param, null, true);
        }

        private void disableProceduresOfInterests(int practiceId, List<int> ids)
        {
            // The same empty-list rule as for referral sources applies here: no kept ids disables
            // all procedures of interest for the practice.
            string qry = "UPDATE ramp.ProcedureOfInterests SET Disabled = 1 WHERE PracticeId = ?PracticeId AND Id NOT IN (??ids)";
            if (ids.Count == 0)
            {
                // The same exact-match Replace as in disableRefSources applies, so both query
                // strings must stay in step with their Replace text.
                qry = qry.Replace(" AND Id NOT IN (??ids)", "");
            }
            Dictionary<string, object> param = new Dictionary<string, object>
            {
                { "?PracticeId", practiceId },
                { "??ids", ids }
            };
            // Kept Ids keep the Disabled value written by the upsert in the same sync.
            Client.Execute(qry, param, DataAccessObject.DEFAULT_TIMEOUT, false, null, true);
        }

        /// <summary>
        /// Upserts each incoming row by its natural key, marks it enabled, then disables every row
        /// of the practice not seen in this call. A null table counts as empty, so all of that kind
        /// get disabled.
        /// </summary>
        public void SyncSettings(DataTable dataTableRefSources, DataTable dataTableProceduresOfInterests)
        {
            // The practice is resolved from the logged-in membership user name, not passed in, so
            // a sync only touches that practice's rows.
            int practiceId = getPracticeIdByMembershipUserName(Client.LoggedPracticeMembershipUserName);

            // These lists collect the table Id of every incoming row, whether updated or inserted.
            // They then act as the keep lists for the two disable steps.
            List<int> refSourceIds = new List<int>();
            List<int> proceduresOfInterestsIds = new List<int>();

            // A null table skips only the loop, not the disable call that follows it.
            if (dataTableRefSources != null)
            {
                foreach (DataRow dataRow in dataTableRefSources.Rows)
                {
                    // The incoming RefSourceItemId column is stored as RefSourceObjId.
                    // Convert.ToInt32 throws on a DBNull value, which stops the sync partway with
                    // earlier rows already written. Convert.ToString turns a DBNull name into an
                    // empty string.
                    int refSourceId = Convert.ToInt32(dataRow["RefSourceId"]);
                    int refSourceObjId = Convert.ToInt32(dataRow["RefSourceItemId"]);
                    string name = Convert.ToString(dataRow["Name"]);

                    // A result of zero or less means no row matches this practice, source and
                    // item, so a new row is inserted.
                    int id = getRefSourceId(practiceId, refSourceId, refSourceObjId);
                    // Example: source 5 and item 12 already stored under Id 40 gives id 40, so row
                    // 40 is updated and re-enabled.
                    if (id > 0)
                    {
                        updateRefSource(id, practiceId, refSourceId, refSourceObjId, name, false);
                    }
                    else
                    {
                        // The value returned by Execute is collected as this row's Id, so rows
                        // inserted here are kept enabled by the disable step below.
                        id = insertRefSource(practiceId, refSourceId, refSourceObjId, name, false);
                    }
                    // An Id listed twice, from duplicate incoming rows, does not change the result
                    // of NOT IN.
                    refSourceIds.Add(id);
                }
            }
            // This must run after the loop. Running it earlier would disable rows that the loop is
            // about to re-enable.
            disableRefSources(practiceId, refSourceIds);


            // Procedures are processed independently of referral sources. Their disable step uses
            // only the procedure list, so one kind being null or empty does not affect the other.
            if (dataTableProceduresOfInterests != null)
            {
                foreach (DataRow dataRow in dataTableProceduresOfInterests.Rows)
                {
                    // The incoming "Id" is stored as ProcedureCategoryId, not as the table's own
                    // Id.
                    int procedureOfInterestId = Convert.ToInt32(dataRow["Id"]);
                    // As with referral sources, a DBNull name is stored as an empty string.
                    string name = Convert.ToString(dataRow["Name"]);

                    int id = getProcedureOfInterestId(practiceId, procedureOfInterestId);
                    // The same zero-or-less rule for inserting applies here as for referral
                    // sources.
                    if (id > 0)
                    {
                        updateProcedureOfInterest(id, practiceId, procedureOfInterestId, name, false);
                    }
                    else
                    {
                        // As with referral sources, the return value of the insert becomes the Id
                        // that keeps this row enabled.
                        id = insertProcedureOfInterest(practiceId, procedureOfInterestId, name, false);
                    }
                    // The list holds table Ids, not the incoming category ids read from the "Id"
                    // column.
                    proceduresOfInterestsIds.Add(id);

                }
            }
            // This runs whether or not the table was null, so passing null disables all procedures
            // of interest for the practice.
            disableProceduresOfInterests(practiceId, proceduresOfInterestsIds);
        }


        /// <summary>
        /// Serves both GetPracticeById and InsertOrUpdatePractice, and returns every practice
        /// column without the cluster joins.
        /// </summary>
        private DataRow getPracticeById(int id)
        {
            string qry = "SELECT * FROM ramp.practices WHERE Id = ?id";
            Dictionary<string, object> param = new Dictionary<string, object>
            {
                { "?id", id }
            };
            return Client.GetDataRow(qry, param, null, true);
        }

        private void insertPractice(int nId, string strPracticeName, string strMembershipUserName, bool bDisabled)
        {
            // The Id is written explicitly from the caller. DeveloperUserName, the request limit
            // columns and LockUser are not set here and take whatever the table gives new rows.
            string qry = "INSERT INTO ramp.practices (Id, Name, MembershipUserName, Disabled) VALUES (?id, ?name, ?membershipUserName, ?disabled)";
            Dictionary<string, object> param = new Dictionary<string, object>
            {
                { "?id", nId },
                { "?name", strPracticeName },
                { "?membershipUserName", strMembershipUserName },
                { "?disabled", bDisabled }
            };
            Client.Execute(qry, param, DataAccessObject.DEFAULT_TIMEOUT, false, null, true);
        }

        private void updatePractice(int nId, string strPracticeName, string strMembershipUserName, bool bDisabled)
        {
            // Can change MembershipUserName, which also changes which practice
            // GetPracticeByMembershipUserName and SyncSettings resolve for a given name.
            string qry = "UPDATE ramp.practices SET Name = ?name, MembershipUserName = ?membershipUserName, Disabled= ?disabled WHERE Id = ?id";
            Dictionary<string, object> param = new Dictionary<string, object>
            {
                { "?id", nId },
                { "?name", strPracticeName },
                { "?membershipUserName", strMembershipUserName },
                { "?disabled", bDisabled }
            };
            Client.Execute(qry, param, DataAccessObject.DEFAULT_TIMEOUT, false, null, true);
        }


        #endregion
    }
}
