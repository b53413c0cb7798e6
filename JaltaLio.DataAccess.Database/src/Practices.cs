/*
 * Each method builds MySQL query text with named ?parameters and passes it, with a dictionary of
 * values, to the shared Client, which runs it and returns a value, row, table or set. Queries
 * against this schema keep the literal {PracticesPrefix} token in their text. Other stores are
 * named directly by schema: practices, membership, hl7, Walnut, PatientFeedback and each
 * practice's own database. Version checks chain the Programs, PracticesVersions and
 * Practices_Versions lookups and compare zero-padded sortable names as plain strings. Scheduler
 * queries select enabled cloud practices whose marker date falls in 2000 or earlier, and the
 * matching Update...AsCurrentDate methods write NOW() to that marker, which removes the practice
 * from the next selection.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using MySql.Data.MySqlClient;
using JaltaLio.Cryptography;
using JaltaLio.Identity.MySql;
using Microsoft.AspNet.Identity.EntityFramework;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Data access for practice records in the practices schema: accounts, program versions and
    /// upgrade state, database clusters, groups, service roles, licences, logos, sync markers and
    /// the one-off conversion of stored clinic-local timestamps to UTC. Most members act on the
    /// logged-in practice taken from Client, so they only make sense after a practice is logged in.
    /// </summary>
    public class Practices : DataAccessObject, IPractices
    {
        /// <summary>
        /// Returns the storage id of the published build that the logged-in practice runs for the
        /// named program. The lookups chain practice, then program, then the practice's version for
        /// that program, then the published version, so a missing link anywhere passes its lookup
        /// result into the next step.
        /// </summary>
        public int GetStorageIdByProgram(string program)
        {
            // Client.LoggedPracticeId is this schema's PracticeId for the practice Client is
            // logged in as. Each of the next three calls takes the result of the one before it, so
            // the order of the calls cannot change.
            int nPracticeId = Client.LoggedPracticeId;
            int nProgramId = Client.Programs.GetIdByName(program);
            int nVersionId = Client.PracticesVersions.GetVersionIdByPracticeIdAndProgramId(nPracticeId, nProgramId);
            // The program id is passed again together with the version id, because the published
            // build is looked up as a program and version pair rather than by version id alone.
            return Client.PublishedVersions.GetStorageIdByProgramIdAndVersionId(nProgramId, nVersionId);
        }
        /// <summary>
        /// Counts cloud practices that are enabled, on support and on the given version of the main
        /// program. Practices with no version row are counted under the name 'None', so passing
        /// "None" counts practices that were never assigned a version.
        /// </summary>
        public int GetCountByVersionName(string strVersionName)
        {
            // The LEFT JOINs with IFNULL keep practices that have no PracticesVersions row, and
            // treat them as the main program so the program filter does not drop them. The ORDER
            // BY has no effect on a single COUNT result.
            string query = @"SELECT
                            COUNT({PracticesPrefix}Practices.PracticeId) As Counter
                        FROM {PracticesPrefix}Practices AS Practices
                            INNER JOIN practices.practices As PracticesGeneralInfo ON (Practices.MembershipUsername = PracticesGeneralInfo.MembershipUsername)
                            LEFT JOIN {PracticesPrefix}PracticesVersions AS PracticesVersions ON (Practices.PracticeId = PracticesVersions.PracticeId)
                            LEFT JOIN {PracticesPrefix}Versions AS Versions ON (PracticesVersions.VersionId = Versions.Id)
                            LEFT JOIN {PracticesPrefix}Programs AS Programs ON (PracticesVersions.ProgramId = Programs.Id)
                        WHERE IFNULL(Programs.Name, 'JaltaLio') = 'JaltaLio'
                            AND Practices.Disabled = 0
                            AND Practices.Cloud = 1
                            AND PracticesGeneralInfo.SupportStatus = 'On Support'
                            AND IFNULL(Versions.Name, 'None') = ?versionName
                        ORDER BY Versions.SortableName;";
            // Only the version name is bound. The program name, the Disabled and Cloud flags and
            // the 'On Support' status are fixed in the query text, so this method cannot count
            // other programs or support states.
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?versionName", strVersionName }
            };
            // COUNT always yields exactly one row, so a version name that no practice uses gives a
            // count of 0 instead of an empty result.
            return Client.GetValue<int>(query, parameters, null, true);
        }
        /// <summary>
        /// Returns the version name of the given program for the logged-in practice, resolved
        /// through the same program and version chain as GetStorageIdByProgram.
        /// </summary>
        public string GetVersionByProgram(string program)
        {
            // The first three steps are the same as in GetStorageIdByProgram. Only the last step
            // differs: it reads the version's name through Practices_Versions instead of a storage
            // id through PublishedVersions.
            int nPracticeId = Client.LoggedPracticeId;
            int nProgramId = Client.Programs.GetIdByName(program);
            int nVersionId = Client.PracticesVersions.GetVersionIdByPracticeIdAndProgramId(nPracticeId, nProgramId);
            // The result is the name of the version assigned to the practice for this program.
            // GetUpgradeInformation compares that name with the version the client reports.
            return Client.Practices_Versions.GetNameById(nVersionId);
        }
        public DataRow GetIOSDeviceEnabled()
        {
            // Reads the iOS switch and the two per-device limits for the logged-in practice in a
            // single row, matched by this schema's PracticeId. These are the same three columns
            // that insert and update write from the Update arguments.
            string query = "SELECT iOsDevicesEnabled, iPhoneDevices, iPadDevices FROM {PracticesPrefix}Practices WHERE PracticeId = ?id";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?id", Client.LoggedPracticeId }
            };
            return Client.GetDataRow(query, parameters);
        }
        public DataRow GetAuthenticationInfo()
        {
            // Matched by membership user name instead of by id. The row combines Disabled, which
            // UpdateDisabledByMembershipUserName writes, with Cloud and the two authentication
            // switches, which Update writes.
            string query = "SELECT Disabled, Cloud, AuthenticationEnabled, TwoFactorEnabled FROM {PracticesPrefix}Practices WHERE MembershipUserName = ?membershipUserName";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?membershipUserName", Client.LoggedPracticeMembershipUserName }
            };
            return Client.GetDataRow(query, parameters);
        }
        /// <summary>
        /// True when the practice's main-program version sorts at or above 7.0.183.0. Sortable
        /// names are zero-padded to five digits per part, so an ordinal string comparison orders
        /// them like numbers: "00007.00000.00194.00015" compares greater than
        /// "00007.00000.00183.00000".
        /// </summary>
        public bool IsVersion183OrNewer(string membershipUserName)
        {
            // The practice is found from the membership user name argument rather than from
            // Client, so this works for any practice, not just the logged-in one. The program is
            // always the main program "JaltaLio".
            int nPracticeId = Client.Practices.GetIdByMembershipUserName(membershipUserName);
            int nProgramId = Client.Programs.GetIdByName("JaltaLio");
            int nVersionId = Client.PracticesVersions.GetVersionIdByPracticeIdAndProgramId(nPracticeId, nProgramId);
            // A CompareTo result of 0 or more means the same or a later version.
            return Client.Practices_Versions.GetSortableNameById(nVersionId).CompareTo("00007.00000.00183.00000") >= 0;
        }
        /// <summary>
        /// Same lookup chain as IsVersion183OrNewer, with the cutoff 7.0.194.15. Here a version id
        /// of 0 or less short-circuits to false, so a practice with no version row counts as older
        /// than the cutoff.
        /// </summary>
        public bool IsVersion194OrNewer(string membershipUserName)
        {
            int nPracticeId = Client.Practices.GetIdByMembershipUserName(membershipUserName);
            int nProgramId = Client.Programs.GetIdByName("JaltaLio");
            int nVersionId = Client.PracticesVersions.GetVersionIdByPracticeIdAndProgramId(nPracticeId, nProgramId);
            return nVersionId > 0 && Client.Practices_Versions.GetSortableNameById(nVersionId).CompareTo("00007.00000.00194.00015") >= 0;
        }
        public bool IsVersion7222OrNewer(string membershipUserName)
        {
            int nPracticeId = Client.Practices.GetIdByMembershipUserName(membershipUserName);
            int nProgramId = Client.Programs.GetIdByName("JaltaLio");
            int nVersionId = Client.PracticesVersions.GetVersionIdByPracticeIdAndProgramId(nPracticeId, nProgramId);
            // The cutoff must keep five-digit padding in every part. An unpadded "7.0.30" would
            // sort after "7.0.222" when compared character by character, because '3' is greater
            // than '2', so the strings would no longer order like numbers.
            return nVersionId > 0 && Client.Practices_Versions.GetSortableNameById(nVersionId).CompareTo("00007.00000.00222.00000") >= 0;
        }
        /// <summary>
        /// Same test with the cutoff 7.0.223.0. The four IsVersion methods differ only in the
        /// cutoff string, and only the last three guard against a missing version id.
        /// </summary>
        public bool IsVersion7223OrNewer(string membershipUserName)
        {
            int nPracticeId = Client.Practices.GetIdByMembershipUserName(membershipUserName);
            int nProgramId = Client.Programs.GetIdByName("JaltaLio");
            int nVersionId = Client.PracticesVersions.GetVersionIdByPracticeIdAndProgramId(nPracticeId, nProgramId);
            return nVersionId > 0 && Client.Practices_Versions.GetSortableNameById(nVersionId).CompareTo("00007.00000.00223.00000") >= 0;
        }
        /// <summary>
        /// Returns the sortable version name of the main program for a cloud practice. The inner
        /// joins mean a practice with no version row, or one that is not cloud, yields no row at
        /// all.
        /// </summary>
        public string GetVersionSortableNameByPracticeMembershipUserName(string membershipUserName)
        {
            // The program name is bound through ?JaltaLio with the fixed value "JaltaLio", so only
            // the main program's version row is read. The other programs a practice runs are
            // ignored.
            string query = @"SELECT 
                            Versions.SortableName 
                        FROM {PracticesPrefix}Practices AS Practices 
                        INNER JOIN {PracticesPrefix}PracticesVersions AS PracticesVersions ON(Practices.PracticeId = PracticesVersions.PracticeId) 
                        INNER JOIN {PracticesPrefix}Programs AS Programs ON (PracticesVersions.ProgramId = Programs.Id) 
                        INNER JOIN {PracticesPrefix}Versions AS Versions ON (PracticesVersions.VersionId = Versions.Id) 
                        WHERE Practices.MembershipUserName = ?PracticeMembershipUserName
                            AND Practices.Cloud = 1 
                            AND Programs.Name = ?JaltaLio 
                        ";
            // The query text names only the first two parameters.
            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                { "?PracticeMembershipUserName", membershipUserName },
                { "?JaltaLio", "JaltaLio" },
                { "?SortableName", "00007.00000.00212.00001" }
            };
            return Client.GetValue<string>(query, parameters, null, true);
        }
        /// <summary>
        /// Builds the upgrade status row sent to a client that reports its local version. The row
        /// always carries the same seven columns, so callers can read it the same way on both
        /// branches.
        /// </summary>
        public DataRow GetUpgradeInformation(string strLocalVersion)
        {
            // The server version is the main program's version assigned to the logged-in practice.
            // The loader version is the version of the program named "SolsaZa". Both go back to
            // the client on either branch, unchanged.
            string strServerVersion = GetVersionByProgram("JaltaLio");
            string strCloudLoaderVersion = GetVersionByProgram("SolsaZa");
            // When the client build differs from the server's, no pending-upgrade prompt is
            // computed: the action id is 0, both dates are the 1900-01-01 placeholder and both
            // flags are true.
            if (strServerVersion != strLocalVersion)
            {
                // The property names become the column names. Those columns are read back by name
                // (the else branch reads getUpgradeInfo's row as dr["UpgradeActionId"] and so on),
                // so a renamed property breaks those reads.
                return new
                {
                    ServerVersion = strServerVersion,
                    CloudLoaderVersion = strCloudLoaderVersion,
                    UpgradeActionId = 0,
                    UpgradeActionScheduledDate = new DateTime(1900, 1, 1),
                    LastCheckDate = new DateTime(1900, 1, 1),
                    ReleaseNotesNoShow = true,
                    TermsAndConditionsAgree = true
                }.ToDataRow();
            }
            else
            {
                // Only a client already on the server version goes through getUpgradeInfo, which
                // can also write the user's last-check date.
                DataRow dr = getUpgradeInfo(strServerVersion);
                // DataRow cells come back as object, so each value from getUpgradeInfo is
                // converted back to its own type before the two version strings are added. This
                // gives the same seven columns and types as the other branch.
                return new
                {
                    ServerVersion = strServerVersion,
                    CloudLoaderVersion = strCloudLoaderVersion,
                    UpgradeActionId = Convert.ToInt32(dr["UpgradeActionId"]),
                    UpgradeActionScheduledDate = Convert.ToDateTime(dr["UpgradeActionScheduledDate"]),
                    LastCheckDate = Convert.ToDateTime(dr["LastCheckDate"]),
                    ReleaseNotesNoShow = Convert.ToBoolean(dr["ReleaseNotesNoShow"]),
                    TermsAndConditionsAgree = Convert.ToBoolean(dr["TermsAndConditionsAgree"])
                }.ToDataRow();
            }
        }
        /// <summary>
        /// Returns the name of the version that the Programs row points to for an enabled program.
        /// LIMIT 1 picks one row when several programs share the name.
        /// </summary>
        public string GetLastVersionByProgram(string program)
        {
            // Reads the version that the Programs row itself points to through Programs.VersionId,
            // not the version assigned to any practice. The result is therefore the same for every
            // practice that calls it.
            string query = @"SELECT Versions.Name
                            FROM {PracticesPrefix}Versions INNER JOIN {PracticesPrefix}Programs on Versions.id = Programs.VersionId
                            WHERE Programs.name = ?program
                            AND Versions.Disabled = 0
                            AND Programs.Disabled = 0
                            LIMIT 1
                        ";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?program", program }
            };
            // No row is found when the program name does not exist, when the program is disabled,
            // or when the version it points to is disabled.
            return Client.GetValue<string>(query, parameters);
        }
        /// <summary>
        /// Reads this schema's row by PracticeId without a Disabled filter, so disabled practices
        /// still resolve to their user name.
        /// </summary>
        public string GetMembershipUserNameById(int id)
        {
            string query = "SELECT MembershipUserName FROM {PracticesPrefix}Practices WHERE PracticeId = ?id";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?id", id }
            };
            return Client.GetValue<string>(query, parameters);
        }
        /// <summary>
        /// Returns the membership user name and cluster connection parameters for a practice id.
        /// The LEFT JOIN keeps the practice even without a matching cluster row, so both connection
        /// columns can be DBNull.
        /// </summary>
        public DataRow GetInfoById(int id)
        {
            // Both the read-write and the read-only connection parameters of the practice's
            // cluster come back in the same row as the user name, so a single call is enough to
            // locate the practice's database.
            string query = @"SELECT MembershipUserName, DBClusters.ConnectionStringParam, DBClusters.ReadOnlyConnectionStringParam
                            FROM {PracticesPrefix}Practices
                            LEFT JOIN {PracticesPrefix}DBClusters ON (DBClusters.ID = Practices.DBClusterId)
                            WHERE PracticeId = ?id;";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?id", id }
            };
            return Client.GetDataRow(query, parameters);
        }
        /// <summary>
        /// Only enabled practices are matched by name. UpdateTimeStampFields relies on this lookup,
        /// so a disabled practice is reported as not found there.
        /// </summary>
        public string GetMembershipUserNameByName(string name)
        {
            string query = "SELECT MembershipUserName FROM {PracticesPrefix}Practices WHERE Name = ?name AND disabled = 0;";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?name", name }
            };
            return Client.GetValue<string>(query, parameters);
        }
        /// <summary>
        /// Unlike GetInfoById, this uses an INNER JOIN, so a practice whose DBClusterId has no
        /// DBClusters row returns no row.
        /// </summary>
        public DataRow GetInfoByName(string name)
        {
            // Compared with GetInfoById, this also returns iOsDevicesEnabled and filters out
            // disabled practices. The lower-case disabled is the same Disabled column, because
            // MySQL column names are not case sensitive.
            string query = @"SELECT MembershipUserName, iOsDevicesEnabled, DBClusters.ConnectionStringParam, DBClusters.ReadOnlyConnectionStringParam
                FROM {PracticesPrefix}Practices
                INNER JOIN {PracticesPrefix}DBClusters ON (DBClusters.ID = Practices.DBClusterId)
                WHERE Name = ?name AND disabled = 0;";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?name", name }
            };
            return Client.GetDataRow(query, parameters);
        }
        /// <summary>
        /// Returns the stored membership password together with the user name.
        /// </summary>
        public DataRow GetMembershipUserNameAndPasswordById(int id)
        {
            // The password is the MembershipPassword column as stored in this schema, which is the
            // value Update writes through insert and update.
            string query = "SELECT MembershipUserName, MembershipPassword FROM {PracticesPrefix}Practices WHERE PracticeId = ?id";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?id", id }
            };
            return Client.GetDataRow(query, parameters);
        }
        /// <summary>
        /// This is the reverse of UpdateMyJaltaLioPracticeIdByMembershipUserName: it finds the
        /// practice through the MyJaltaLio id linked to it. The Disabled flag is not checked.
        /// </summary>
        public string GetMembershipUserNameByMyJaltaLioPracticeId(int nMyJaltaLioPracticeId)
        {
            string query = "SELECT MembershipUserName FROM {PracticesPrefix}Practices WHERE MyJaltaLioPracticeId = ?id";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?id", nMyJaltaLioPracticeId }
            };
            return Client.GetValue<string>(query, parameters);
        }
        /// <summary>
        /// Writes the link to the MyJaltaLio practice id; every row with this membership user name
        /// is updated.
        /// </summary>
        public void UpdateMyJaltaLioPracticeIdByMembershipUserName(string strMembershipUserName, int nMyJaltaLioPracticeId)
        {
            // The link is overwritten, not added to, so each practice row holds at most one
            // MyJaltaLio id at a time.
            string query = "UPDATE {PracticesPrefix}Practices SET MyJaltaLioPracticeId = ?myJaltaLioPracticeId WHERE MembershipUserName = ?membershipUserName";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?membershipUserName", strMembershipUserName },
                { "?myJaltaLioPracticeId", nMyJaltaLioPracticeId }
            };
            Client.Execute(query, parameters);
        }
        /// <summary>
        /// Enables or disables the practice by membership user name; the flag is written as given.
        /// </summary>
        public void UpdateDisabledByMembershipUserName(string strMembershipUserName, bool bDisabled)
        {
            // No check is made that the practice exists. An unknown user name just updates zero
            // rows and raises no error here.
            string query = "UPDATE {PracticesPrefix}Practices SET Disabled = ?disabled WHERE MembershipUserName = ?membershipUserName";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?membershipUserName", strMembershipUserName },
                { "?disabled", bDisabled }
            };
            Client.Execute(query, parameters);
        }
        /// <summary>
        /// Disabled practices are included. The name is read from this schema's Practices table by
        /// its own PracticeId.
        /// </summary>
        public string GetNameById(int id)
        {
            string query = "SELECT Name FROM {PracticesPrefix}Practices WHERE PracticeId = ?id";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?id", id }
            };
            return Client.GetValue<string>(query, parameters);
        }
        public DataRow GetByName(string name)
        {
            // Matches on Name, not on membership user name. No Disabled filter and no cluster
            // data, and SELECT * returns every column of the row.
            string query = "SELECT * FROM {PracticesPrefix}Practices WHERE Name = ?name";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?name", name }
            };
            return Client.GetDataRow(query, parameters);
        }
        /// <summary>
        /// INNER JOIN on DBClusters: a practice without a matching cluster row returns null here
        /// even though it exists.
        /// </summary>
        public DataRow GetByMembershipUserName(string name)
        {
            // Practices.* is joined with the two cluster connection parameters, so one row carries
            // both the practice settings and where its database lives. The Disabled flag is not
            // filtered.
            string query = @"SELECT Practices.*, DBClusters.ConnectionStringParam, DBClusters.ReadOnlyConnectionStringParam
                FROM {PracticesPrefix}Practices
                INNER JOIN {PracticesPrefix}DBClusters ON (DBClusters.ID = Practices.DBClusterId)
                WHERE MembershipUserName = ?name";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?name", name }
            };
            return Client.GetDataRow(query, parameters);
        }
        /// <summary>
        /// Lists enabled cloud practices with their cluster connection parameters; practices
        /// without a matching cluster row are left out by the INNER JOIN.
        /// </summary>
        public DataTable GetCloudPractices()
        {
            // Only three columns are returned per practice: the user name and the two connection
            // parameters. No version or upgrade state is included.
            string query = @"SELECT Practices.MembershipUserName, DBClusters.ConnectionStringParam, DBClusters.ReadOnlyConnectionStringParam
                FROM {PracticesPrefix}Practices
                INNER JOIN {PracticesPrefix}DBClusters ON (DBClusters.ID = Practices.DBClusterId)
                WHERE Practices.Disabled = 0 AND Practices.Cloud = 1";
            return Client.GetDataTable(query);
        }
        /// <summary>
        /// Lists enabled cloud practices joined to the practices-schema record by membership user
        /// name. A missing CloudPracticeId comes back as a single space and a missing display name
        /// as an empty string, so neither column is ever DBNull.
        /// </summary>
        public DataTable GetCloudPracticesByPracticeId()
        {
            // Tag1 is the lower-cased membership user name and Tag2 the display name. The ORDER BY
            // uses the raw Practices2.CloudPracticeId rather than the IFNULL result, so practices
            // with a NULL cloud id sort first in MySQL's ascending order, even though they show as
            // a single space.
            string query = @"SELECT  Practices.PracticeId, IFNULL(Practices2.CloudPracticeId, ' ') as CloudPracticeId, lower(Practices.MembershipUserName) AS Tag1, IFNULL(Practices2.DisplayName,'') AS Tag2 
                        FROM {PracticesPrefix}Practices
                        INNER JOIN practices.Practices AS Practices2 ON Practices.MembershipUserName = Practices2.MembershipUserName
                        WHERE Practices.Disabled = 0 AND Practices.Cloud = 1 
                        ORDER BY Practices2.CloudPracticeId;";
            return Client.GetDataTable(query);
        }
        /// <summary>
        /// Maps a practices-schema PracticeId to the DBClusterId in this schema. The join matches
        /// this schema's MembershipUserName against the other table's Name column, so the two must
        /// hold the same value for a row to be found.
        /// </summary>
        public int GetDBClusterById(int id)
        {
            // The alias practices refers to this schema's table, and practicesModel is the
            // practices-schema table. The id argument is matched against
            // practicesModel.PracticeId, not against this schema's PracticeId.
            string query = @"SELECT practices.DBClusterId
                            FROM {PracticesPrefix}practices AS practices
                            INNER JOIN practices.practices AS practicesModel ON(practices.MembershipUserName = practicesModel.Name)
                            WHERE practicesModel.PracticeId = ?id";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?id", id }
            };
            return Client.GetValue<int>(query, parameters);
        }
        /// <summary>
        /// Looks up the practices-schema record by its cloud practice id; LIMIT 1 returns at most
        /// one row even if the id repeats.
        /// </summary>
        public DataSet GetDataSetByCloudPracticeId(string cloudPracticeId)
        {
            // The practices-schema table is named directly as Practices.Practices rather than
            // through the {PracticesPrefix} token. Only CloudPracticeId, MembershipUserName and
            // Disabled are returned.
            string query = @"SELECT CloudPracticeId, MembershipUserName, Disabled 
                            FROM Practices.Practices 
                            WHERE CloudPracticeId = ?CloudPracticeId
                            LIMIT 1";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"?CloudPracticeId", cloudPracticeId}
            };
            return Client.GetDataSet(query, parameters, DataAccessObject.DEFAULT_TIMEOUT, null, true);
        }
        /// <summary>
        /// Same three columns as GetDataSetByCloudPracticeId, matched on membership user name
        /// instead, with the same LIMIT 1.
        /// </summary>
        public DataSet GetDataSetByMembershipUserName(string membershipUserName)
        {
            string query = @"SELECT CloudPracticeId, MembershipUserName, Disabled 
                            FROM Practices.Practices 
                            WHERE MembershipUserName = ?MembershipUserName
                            LIMIT 1";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"?MembershipUserName", membershipUserName}
            };
            return Client.GetDataSet(query, parameters, DataAccessObject.DEFAULT_TIMEOUT, null, true);
        }
        /// <summary>
        /// Looks up a practice by membership user name, cloud practice id or both. When both are
        /// given, both must match the same row. When both are null or empty, the method returns
        /// null without querying.
        /// </summary>
        public DataRow GetByMembershipUserNameOrCloudPracticeId(string membershipUserName, string cloudPracticeId)
        {
            // An all-empty call returns here, before any SQL is built. Otherwise, with both
            // clauses removed, the query would reduce to WHERE 1=1 LIMIT 1 and return an arbitrary
            // practice.
            if (String.IsNullOrEmpty(membershipUserName) && String.IsNullOrEmpty(cloudPracticeId))
            {
                return null;
            }

            // WHERE 1=1 lets either AND clause be removed by text replacement and still leave
            // valid SQL.
            string query = @"
                SELECT MembershipUserName, CloudPracticeId, Disabled 
                FROM Practices.Practices 
                WHERE 1=1
                    AND MembershipUserName = ?MembershipUserName
                    AND CloudPracticeId = ?CloudPracticeId
                LIMIT 1";

            // The Replace targets must match the query text exactly, spacing included; if a clause
            // is edited, its Replace string has to be edited the same way or the filter stays in
            // with a null parameter.
            if (String.IsNullOrEmpty(membershipUserName))
            {
                query = query.Replace("AND MembershipUserName = ?MembershipUserName", "");
            }
            if (String.IsNullOrEmpty(cloudPracticeId))
            {
                // With only a cloud id, the first Replace has already removed the user name
                // clause, so the query filters on CloudPracticeId alone. When both values are
                // given, neither Replace runs and both clauses stay.
                query = query.Replace("AND CloudPracticeId = ?CloudPracticeId", "");
            }

            // Both parameters are always added. A removed clause just leaves its parameter unused.
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"?MembershipUserName", membershipUserName},
                {"?CloudPracticeId", cloudPracticeId}
            };
            // LIMIT 1 in the text means GetDataRow sees at most one matching row. Disabled
            // practices are not filtered out, and Disabled is returned so the caller can check it.
            return Client.GetDataRow(query, parameters, null, true);
        }
        /// <summary>
        /// Returns the enabled cloud practices running a published, enabled version of a program,
        /// split across worker instances. nInstance is 1-based and nInstances is the total count.
        /// </summary>
        public DataSet GetByProgramAndVersion(string program, string version, int nInstance = 1, int nInstances = 1)
        {
            // The PracticesVersions join also matches on ProgramId so that a version id published
            // for another program does not pull in practices.
            string query = @"SELECT Practices.PracticeId, Practices.Name, Practices.MembershipUserName, Practices.MembershipPassword, Practices.MyJaltaLioPracticeId,
                                DBClusters.ConnectionStringParam, DBClusters.ReadOnlyConnectionStringParam
                            FROM {PracticesPrefix}Programs AS Programs
                              INNER JOIN {PracticesPrefix}PublishedVersions AS PublishedVersions ON (Programs.Id = PublishedVersions.ProgramId)
                              INNER JOIN {PracticesPrefix}Versions AS Versions ON (PublishedVersions.VersionId = Versions.Id)
                              INNER JOIN {PracticesPrefix}PracticesVersions AS PracticesVersions ON (PublishedVersions.VersionId = PracticesVersions.VersionId AND PracticesVersions.`ProgramId` = Programs.`Id`)
                              INNER JOIN {PracticesPrefix}Practices AS Practices ON (PracticesVersions.PracticeId = Practices.PracticeId)
                              INNER JOIN {PracticesPrefix}DBClusters ON (DBClusters.ID = Practices.DBClusterId)
                            WHERE Programs.Name = ?Program
                              AND Programs.Disabled = 0
                              AND Versions.Name = ?Version
                              AND Versions.Disabled = 0
                              AND PublishedVersions.Disabled = 0
                              AND Practices.Disabled = 0
                              AND Practices.Cloud = 1
                              AND (Practices.PracticeId % ?Instances) + 1 = ?Instance";
            // For example, with nInstances = 3, practice 7 gives 7 % 3 + 1 = 2, so only the worker
            // called with nInstance = 2 receives it. Each practice lands on exactly one of the
            // instances 1 to 3. With the defaults 1 and 1, every id gives 0 + 1 = 1, so all rows
            // return. In MySQL, nInstances = 0 makes the modulo NULL, and no row matches.
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?Program", program },
                { "?Version", version },
                { "?Instance", nInstance },
                { "?Instances", nInstances }
            };
            // Each row carries the practice's name, membership password, MyJaltaLio id and both
            // connection parameters, so the receiving worker gets everything from one row.
            return Client.GetDataSet(query, parameters);
        }
        /// <summary>
        /// Single-name form of GetInfoByMembershipUserNames. It returns the first row, or null when
        /// the table is null.
        /// </summary>
        public DataRow GetInfoByMembershipUserName(string strName)
        {
            // The single name is wrapped in a one-element array, so the IN (??strNames) list of
            // GetInfoByMembershipUserNames filters to this practice alone.
            string[] strNames = { strName };
            DataTable dt = GetInfoByMembershipUserNames(strNames);
            if (dt != null)
            {
                return dt.Rows.FirstOrDefault();
            }
            return null;
        }
        /// <summary>
        /// Returns the admin overview for the given membership user names: version, pending upgrade
        /// action, device limits, cluster, authentication flags and MyJaltaLio autosync. A null or
        /// empty array omits the name filter, so every practice is returned.
        /// </summary>
        public DataTable GetInfoByMembershipUserNames(string[] strNames)
        {
            // The LEFT JOINs keep practices that have no version, pending upgrade, cluster or
            // autosync row, and IFNULL fills 'None' or 0 into those version, upgrade and autosync
            // columns. The connection parameters are not wrapped and can be DBNull. A DBClusterId
            // of 0 is shown as 'Main' in the DBCluster column.
            string query = @"
                SELECT Practices.PracticeId, Practices.Name, Practices.MembershipUserName, 
                    IFNULL(Versions.Name, 'None') AS VersionName,
                    IFNULL(Versions.SortableName, 'None') AS SortableName,
                    IFNULL(UpgradeActions.Id, 0) AS UpgradeActionId, 
                    ?actionDescription AS ActionDescription,
                    IFNULL(UpgradeActions.Started, 0) AS Started, 
                    IFNULL(UpgradeActions.Error, 0) AS Error,
                    Practices.iOsDevicesEnabled,
                    Practices.iPhoneDevices,
                    Practices.iPadDevices,
                    Practices.DBClusterId,
                    IF(Practices.DBClusterId = 0, 'Main', Practices.DBClusterId) AS DBCluster,
                    DBClusters.ConnectionStringParam,
                    DBClusters.ReadOnlyConnectionStringParam,
                    Practices.AuthenticationEnabled,
                    Practices.TwoFactorEnabled,
                    Practices.SalesforceId,
                    Practices.UserCanRemoveCoverWellFromInvoice,
                    IFNULL(MyJaltaLioAutosync.Enabled, 0) AS MyJaltaLioAutosyncEnabled
                FROM {PracticesPrefix}Practices AS Practices
                    LEFT JOIN {PracticesPrefix}PracticesVersions AS PracticesVersions ON (Practices.PracticeId = PracticesVersions.PracticeId)
                    LEFT JOIN {PracticesPrefix}Versions AS Versions ON (PracticesVersions.VersionId = Versions.Id)
                    LEFT JOIN {PracticesPrefix}Programs AS Programs ON (PracticesVersions.ProgramId = Programs.Id)
                    LEFT JOIN {PracticesPrefix}UpgradeActions AS UpgradeActions ON (Practices.PracticeId = UpgradeActions.PracticeId AND UpgradeActions.Id = UpgradeActions.OriginalId AND NOT UpgradeActions.Completed AND NOT UpgradeActions.Canceled)
                    LEFT JOIN {PracticesPrefix}DBClusters ON (Practices.DBClusterId = DBClusters.Id)
                    LEFT JOIN {PracticesPrefix}MyJaltaLioAutosync AS MyJaltaLioAutosync ON (Practices.PracticeId = MyJaltaLioAutosync.PracticeId)
                WHERE IFNULL(Programs.Name, 'JaltaLio') = 'JaltaLio'";

            // The IN clause is added only for a non-empty array. The array is passed under the
            // "??" name for the list rather than as one scalar value.
            if (strNames != null && strNames.Length > 0)
            {
                query += " AND Practices.MembershipUserName IN (??strNames)";
            }
            // The placeholder is replaced by a SQL expression from UpgradeActions, not by a bound
            // value. That is why this has to happen on the query text before it runs, and why
            // ?actionDescription has no entry in the parameters.
            query = query.Replace("?actionDescription", Client.UpgradeActions.GetActionDescriptionQuery());

            // The entry is added even when strNames is null or empty. In that case the IN clause
            // is absent from the text and the parameter goes unused.
            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                { "??strNames", strNames }
            };
            // The result has one row per practice and joined row, with the columns in the order of
            // the SELECT list above.
            return Client.GetDataTable(query, parameters);
        }
        /// <summary>
        /// Lists practices that have a main-program version, ordered by name. Rows with no version,
        /// which IFNULL turns into 'NONE', are excluded.
        /// </summary>
        public DataTable GetAll()
        {
            // No Cloud or Disabled filter is applied, so disabled and non-cloud practices that
            // have a version are listed too. The UpgradeActions join contributes no selected
            // columns.
            string query = @"
                SELECT Practices.PracticeId, Practices.Name, Practices.MembershipUserName, Versions.name as VersionName
                FROM {PracticesPrefix}Practices AS Practices
                    LEFT JOIN {PracticesPrefix}PracticesVersions AS PracticesVersions ON (Practices.PracticeId = PracticesVersions.PracticeId)
                    LEFT JOIN {PracticesPrefix}Versions AS Versions ON (PracticesVersions.VersionId = Versions.Id)
                    LEFT JOIN {PracticesPrefix}Programs AS Programs ON (PracticesVersions.ProgramId = Programs.Id)
                    LEFT JOIN {PracticesPrefix}UpgradeActions AS UpgradeActions ON (Practices.PracticeId = UpgradeActions.PracticeId AND UpgradeActions.Id = UpgradeActions.OriginalId AND NOT UpgradeActions.Completed AND NOT UpgradeActions.Canceled)
                WHERE IFNULL(Programs.Name, 'JaltaLio') = 'JaltaLio'
                    AND IFNULL(Versions.name, 'NONE') <> 'NONE' 
                ORDER BY Practices.Name";
            return Client.GetDataTable(query);
        }
        /// <summary>
        /// Uses the group of the logged-in practice.
        /// </summary>
        public DataTable GetByGroupId()
        {
            // A Client.LoggedGroupId of 0 or less reaches the check in the overload and throws
            // there, so callers of this form get the same exception when the logged-in practice
            // has no group.
            return GetByGroupId(Client.LoggedGroupId);
        }
        /// <summary>
        /// Lists the practices in a group with their display names and cluster connection
        /// parameters. A group id of 0 or less throws, because it means the practice has no group.
        /// </summary>
        public DataTable GetByGroupId(int nGroupId)
        {
            if (nGroupId <= 0)
            {
                throw new Exception("The practice does not belong to a group.");
            }

            // DisplayName falls back to the membership user name when the practices-schema display
            // name is NULL. The ORDER BY uses that alias, so every row has a sort key. The LEFT
            // JOIN on DBClusters keeps practices without a cluster row, with both connection
            // columns set to NULL.
            string query = @"
                SELECT Practices.Name, Practices2.MembershipUserName, 
                    IF(Practices2.DisplayName IS NOT NULL, Practices2.DisplayName, Practices2.MembershipUserName) AS DisplayName,
                    DBClusters.ConnectionStringParam, DBClusters.ReadOnlyConnectionStringParam, Practices.DBClusterId
                FROM {PracticesPrefix}Practices
                    INNER JOIN practices.Practices AS Practices2 ON Practices.MembershipUserName = Practices2.MembershipUserName
                    LEFT JOIN {PracticesPrefix}DBClusters ON (DBClusters.ID = Practices.DBClusterId)
                WHERE practices.GroupId = ?groupId
                ORDER BY DisplayName
                ";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?groupId", nGroupId}
            };
            // The group id is bound as ?groupId, so the value passed here is matched exactly
            // against the GroupId column.
            return Client.GetDataTable(query, parameters);
        }
        /// <summary>
        /// Returns the names of enabled released versions that sort strictly above the practice's
        /// current main-program version, newest first, so the first row is the latest available
        /// upgrade.
        /// </summary>
        public DataSet GetVersionsByMembershipUserName(string strName)
        {
            // Find Version Id
            string program = "JaltaLio";
            // The current version is resolved for the named practice, not for the logged-in one,
            // always for the main program "JaltaLio".
            int nPracticeId = Client.Practices.GetIdByMembershipUserName(strName);
            int nProgramId = Client.Programs.GetIdByName(program);
            int nVersionId = Client.PracticesVersions.GetVersionIdByPracticeIdAndProgramId(nPracticeId, nProgramId);

            // The comparison below is by string. For example, a practice on
            // "00007.00000.00200.00000" is offered every released, enabled version whose sortable
            // name is greater, such as "00007.00000.00201.00000", but not its own version.
            string sortableName = Client.Practices_Versions.GetSortableNameById(nVersionId);

            // Although this is a LEFT JOIN, the WHERE on Versions columns makes it behave like an
            // inner join. A release without a version row has a NULL SortableName and fails the >
            // test.
            string query = @"
                SELECT Versions.Name
                FROM {PracticesPrefix}Releases
                    LEFT JOIN {PracticesPrefix}Versions AS Versions ON (Releases.VersionId = Versions.Id)
                WHERE Versions.SortableName > ?sortableName
                AND Versions.Disabled = 0
                ORDER BY Versions.SortableName DESC
                ";

            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                 { "?sortableName", sortableName}
            };
            // Only Versions.Name is returned, in descending sortable order. With none newer, the
            // first table has no rows.
            return Client.GetDataSet(query, parameters);
        }
        /// <summary>
        /// Creates or updates a practice and its admin login in three stores: the practice row, the
        /// practice's own database (when it exists) and the ASP.NET Identity user. An empty name
        /// falls back to the membership user name, and a null time zone is stored as an empty
        /// string.
        /// </summary>
        public void Update(string strName, string strMembershipUserName, string strMembershipPassword, bool bCloud, string strCloudAdminPassword, string strCloudTimeZone, bool biOsDevicesEnabled, int niPhoneDevices, int niPadDevices, bool bAuthenticationEnabled, bool bTwoFactorEnabled, int nDBClusterId, bool bUserCanRemoveCoverWellFromInvoice)
        {
            // The name fallback runs before the existence check, so both insert and update receive
            // a non-empty name whenever a user name is given.
            if (string.IsNullOrEmpty(strName))
            {
                strName = strMembershipUserName;
            }
            // Null and empty both end up as "", so this method never sends NULL to the TimeZone
            // column. UpdateTimeStampFields later treats an empty zone as not found.
            if (string.IsNullOrEmpty(strCloudTimeZone))
            {
                strCloudTimeZone = "";
            }
            // An id of 0 or less means no practice with this membership user name exists, so a new
            // row is inserted. Only the insert stores nDBClusterId; updating an existing practice
            // never changes its cluster.
            int nPracticeId = GetIdByMembershipUserName(strMembershipUserName);
            if (nPracticeId <= 0)
            {
                insert(strName, strMembershipUserName, strMembershipPassword, bCloud, strCloudTimeZone, biOsDevicesEnabled, niPhoneDevices, niPadDevices, bAuthenticationEnabled, bTwoFactorEnabled, nDBClusterId, bUserCanRemoveCoverWellFromInvoice);
            }
            else
            {
                update(nPracticeId, strName, strMembershipUserName, strMembershipPassword, bCloud, strCloudTimeZone, biOsDevicesEnabled, niPhoneDevices, niPadDevices, bAuthenticationEnabled, bTwoFactorEnabled, bUserCanRemoveCoverWellFromInvoice);
            }
            // The practice database is updated only if it already exists, so a newly inserted
            // practice that has no database yet just skips this step. ChangeTo switches Client to
            // that practice before the credentials are written there.
            if (Client.ExistsDatabaseForPractice(strMembershipUserName))
            {
                Client.ChangeTo(strMembershipUserName, "admin");
                // The practice database receives the same user name and password that were just
                // written to the practice row, which keeps the two stores in step.
                Client.JaltaLioCloud.UpdateUserNameAndPassword(strMembershipUserName, strMembershipPassword);
            }
            // A new user manager and identity context are created on every call. The identity user
            // is keyed by the membership user name, with "Admin" passed for the next two
            // arguments.
            var manager = new MySqlUserManager(new UserStore<MySqlIdentityUser>(new MySqlIdentityDbContext()));
            // An empty admin password becomes null before it reaches AddOrEditIdentityUser.
            if (string.IsNullOrEmpty(strCloudAdminPassword))
            {
                strCloudAdminPassword = null;
            }
            // This step runs whether or not a practice database exists, and only after the
            // practice row and the practice database have been written. An exception here leaves
            // those earlier writes in place.
            manager.AddOrEditIdentityUser(strMembershipUserName, "Admin", "Admin", strCloudAdminPassword);
        }
        /// <summary>
        /// Same steps as the other Update overload, except that the practice-database step goes
        /// through dataAccessClientPractice. This leaves Client connected where it was instead of
        /// switching it to the practice.
        /// </summary>
        public void Update(string strName, string strMembershipUserName, string strMembershipPassword, bool bCloud, string strCloudAdminPassword, string strCloudTimeZone, bool biOsDevicesEnabled, int niPhoneDevices, int niPadDevices, bool bAuthenticationEnabled, bool bTwoFactorEnabled, int nDBClusterId, bool bUserCanRemoveCoverWellFromInvoice, DataAccessClient dataAccessClientPractice)
        {
            // The name and time zone fallbacks and the insert or update choice are the same as in
            // the first overload.
            if (string.IsNullOrEmpty(strName))
            {
                strName = strMembershipUserName;
            }
            if (string.IsNullOrEmpty(strCloudTimeZone))
            {
                strCloudTimeZone = "";
            }
            int nPracticeId = GetIdByMembershipUserName(strMembershipUserName);
            if (nPracticeId <= 0)
            {
                insert(strName, strMembershipUserName, strMembershipPassword, bCloud, strCloudTimeZone, biOsDevicesEnabled, niPhoneDevices, niPadDevices, bAuthenticationEnabled, bTwoFactorEnabled, nDBClusterId, bUserCanRemoveCoverWellFromInvoice);
            }
            else
            {
                update(nPracticeId, strName, strMembershipUserName, strMembershipPassword, bCloud, strCloudTimeZone, biOsDevicesEnabled, niPhoneDevices, niPadDevices, bAuthenticationEnabled, bTwoFactorEnabled, bUserCanRemoveCoverWellFromInvoice);
            }
            // dataAccessClientPractice is used without a null check, so callers must pass one.
            // After ChangeTo it stays pointed at the practice as "admin" when this method returns.
            if (dataAccessClientPractice.ExistsDatabaseForPractice(strMembershipUserName))
            {
                dataAccessClientPractice.ChangeTo(strMembershipUserName, "admin");
                dataAccessClientPractice.JaltaLioCloud.UpdateUserNameAndPassword(strMembershipUserName, strMembershipPassword);
            }
            // The identity step does not depend on which client was used above. It runs the same
            // way as in the first overload.
            var manager = new MySqlUserManager(new UserStore<MySqlIdentityUser>(new MySqlIdentityDbContext()));
            if (string.IsNullOrEmpty(strCloudAdminPassword))
            {
                strCloudAdminPassword = null;
            }
            manager.AddOrEditIdentityUser(strMembershipUserName, "Admin", "Admin", strCloudAdminPassword);
        }
        /// <summary>
        /// Each Export and SendMasterFile method fires one Client.Triggers action once the practice
        /// database is confirmed to exist, and throws naming the practice otherwise. None of them
        /// switches Client to that practice, so the trigger runs against whatever practice Client
        /// is already connected to.
        /// </summary>
        public void ExportAllPatientsCompass(string strMembershipUserName)
        {
            if (Client.ExistsDatabaseForPractice(strMembershipUserName))
            {
                Client.Triggers.ExportAllPatientsCompass();
            }
            else
            {
                throw new Exception(string.Format("Practice {0} does not exist", strMembershipUserName));
            }
        }
        /// <summary>
        /// Active-patients form of the Compass export, with the same existence check and the same
        /// exception text.
        /// </summary>
        public void ExportActivePatientsCompass(string strMembershipUserName)
        {
            if (Client.ExistsDatabaseForPractice(strMembershipUserName))
            {
                Client.Triggers.ExportActivePatientsCompass();
            }
            else
            {
                throw new Exception(string.Format("Practice {0} does not exist", strMembershipUserName));
            }
        }
        /// <summary>
        /// All-patients export for DravaRen, behaving like ExportAllPatientsCompass.
        /// </summary>
        public void ExportAllPatientsDravaRen(string strMembershipUserName)
        {
            if (Client.ExistsDatabaseForPractice(strMembershipUserName))
            {
                Client.Triggers.ExportAllPatientsDravaRen();
            }
            else
            {
                throw new Exception(string.Format("Practice {0} does not exist", strMembershipUserName));
            }
        }
        /// <summary>
        /// Active-patients export for DravaRen.
        /// </summary>
        public void ExportActivePatientsDravaRen(string strMembershipUserName)
        {
            if (Client.ExistsDatabaseForPractice(strMembershipUserName))
            {
                Client.Triggers.ExportActivePatientsDravaRen();
            }
            else
            {
                throw new Exception(string.Format("Practice {0} does not exist", strMembershipUserName));
            }
        }
        /// <summary>
        /// All-patients export for PelraTo.
        /// </summary>
        public void ExportAllPatientsPelraTo(string strMembershipUserName)
        {
            if (Client.ExistsDatabaseForPractice(strMembershipUserName))
            {
                Client.Triggers.ExportAllPatientsPelraTo();
            }
            else
            {
                throw new Exception(string.Format("Practice {0} does not exist", strMembershipUserName));
            }
        }
        /// <summary>
        /// Active-patients export for PelraTo.
        /// </summary>
        public void ExportActivePatientsPelraTo(string strMembershipUserName)
        {
            if (Client.ExistsDatabaseForPractice(strMembershipUserName))
            {
                Client.Triggers.ExportActivePatientsPelraTo();
            }
            else
            {
                throw new Exception(string.Format("Practice {0} does not exist", strMembershipUserName));
            }
        }
        /// <summary>
        /// All-patients export for TouchMD.
        /// </summary>
        public void ExportAllPatientsTouchMD(string strMembershipUserName)
        {
            if (Client.ExistsDatabaseForPractice(strMembershipUserName))
            {
                Client.Triggers.ExportAllPatientsTouchMD();
            }
            else
            {
                throw new Exception(string.Format("Practice {0} does not exist", strMembershipUserName));
            }
        }
        /// <summary>
        /// Active-patients export for TouchMD.
        /// </summary>
        public void ExportActivePatientsTouchMD(string strMembershipUserName)
        {
            if (Client.ExistsDatabaseForPractice(strMembershipUserName))
            {
                Client.Triggers.ExportActivePatientsTouchMD();
            }
            else
            {
                throw new Exception(string.Format("Practice {0} does not exist", strMembershipUserName));
            }
        }
        /// <summary>
        /// Fires the TouchMD master-file trigger instead of an export. The existence check is the
        /// same.
        /// </summary>
        public void SendMasterFileTouchMD(string strMembershipUserName)
        {
            if (Client.ExistsDatabaseForPractice(strMembershipUserName))
            {
                Client.Triggers.MasterFileEditedTouchMD();
            }
            else
            {
                throw new Exception(string.Format("Practice {0} does not exist", strMembershipUserName));
            }
        }
        /// <summary>
        /// Fires the DravaRen master-file trigger.
        /// </summary>
        public void SendMasterFileDravaRen(string strMembershipUserName)
        {
            if (Client.ExistsDatabaseForPractice(strMembershipUserName))
            {
                Client.Triggers.MasterFileEditedDravaRen();
            }
            else
            {
                throw new Exception(string.Format("Practice {0} does not exist", strMembershipUserName));
            }
        }
        /// <summary>
        /// Lists the MySQL named time zones, leaving out the duplicate 'right/' and 'posix/'
        /// variants. The list is empty when the server's time zone tables have not been loaded.
        /// </summary>
        public DataSet GetTimeZones()
        {
            // The query reads the mysql system schema, so the connecting account needs read access
            // to mysql.time_zone_name. The names it returns are the same names that CONVERT_TZ
            // accepts in UpdateTimeStampFields.
            string query = "SELECT name FROM mysql.time_zone_name WHERE name NOT LIKE 'right/%' AND name NOT LIKE 'posix/%';";
            return Client.GetDataSet(query, null, DataAccessObject.DEFAULT_TIMEOUT, null, true);
        }
        /// <summary>
        /// Returns the database server's clock, which can differ from the web server's
        /// DateTime.Now.
        /// </summary>
        public DateTime GetCurrentServerTime()
        {
            string query = "SELECT NOW()";
            // NOW() is evaluated in the database session's time zone, which may differ from both
            // UTC and the web server's zone.
            return Client.GetValue<DateTime>(query, null, null, true);
        }
        /// <summary>
        /// Sets the practice to every program version bundled in the release that contains the
        /// named version. Each row of the release maps one program to its version, so companion
        /// programs move together with the main one.
        /// </summary>
        public void UpdateVersion(int nPracticeId, string strVersion)
        {
            // The version is found by name, then the release that holds it. A name that matches no
            // version still passes its lookup result on to the release lookup.
            int nVersionId = Client.Practices_Versions.GetIdByName(strVersion);
            int nReleaseId = Client.Releases.GetIdByVersionId(nVersionId);
            DataSet ds = Client.ReleasesVersions.GetById(nReleaseId);
            // Each row writes one program's version through PracticesVersions.Update, so a release
            // of three programs makes three calls. Programs outside the release keep whatever
            // version they had.
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                int nProgramId = Convert.ToInt32(row["ProgramId"]);
                int nVersionId2 = Convert.ToInt32(row["VersionId"]);
                Client.PracticesVersions.Update(nPracticeId, nProgramId, nVersionId2);
            }
        }
        /// <summary>
        /// Same as the other UpdateVersion overload, but with the program and version pairs
        /// supplied by the caller. The first table must have ProgramId and VersionId columns.
        /// </summary>
        public void UpdateVersion(int nPracticeId, DataSet dataSet)
        {
            // Tables[0] throws IndexOutOfRangeException when the DataSet has no tables.
            // Convert.ToInt32 throws on DBNull, so every row needs both ids.
            foreach (DataRow row in dataSet.Tables[0].Rows)
            {
                int nProgramId = Convert.ToInt32(row["ProgramId"]);
                int nVersionId = Convert.ToInt32(row["VersionId"]);
                Client.PracticesVersions.Update(nPracticeId, nProgramId, nVersionId);
            }
        }
        /// <summary>
        /// Returns null rather than an empty set when the practice has no database.
        /// </summary>
        public DataSet GetProvidersForConfiguration(string strMembershipUserName)
        {
            // Like the export methods, this only checks that the named database exists. The
            // provider list comes from whatever practice Client is connected to.
            if (Client.ExistsDatabaseForPractice(strMembershipUserName))
            {
                return Client.Providers.GetForComboBoxAngular();
            }
            return null;
        }
        /// <summary>
        /// Returns the value from Client.GetValue&lt;int&gt; when no practice matches; callers
        /// treat 0 or less as "not found".
        /// </summary>
        public int GetIdByMembershipUserName(string strMembershipUserName)
        {
            // Disabled practices are found too, so Update treats a disabled practice as existing
            // and updates its row instead of inserting a second one.
            string query = "SELECT PracticeId FROM {PracticesPrefix}Practices WHERE MembershipUserName = ?membershipusername";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?membershipusername", strMembershipUserName }
            };
            return Client.GetValue<int>(query, parameters);
        }
        /// <summary>
        /// Maps a practices-schema PracticeId to this schema's PracticeId by joining on membership
        /// user name.
        /// </summary>
        public int GetIdByPracticesAppPracticeId(int nPracticesAppPracticeId)
        {
            // Only one join condition links the two schemas: the membership user name. Practices
            // whose names differ across the schemas are not found.
            string query = @"SELECT Practices.PracticeId 
                            FROM {PracticesPrefix}Practices AS Practices
                            INNER JOIN practices.Practices AS PracticesAppPractices ON(PracticesAppPractices.MembershipUserName = Practices.MembershipUserName)
                            WHERE PracticesAppPractices.PracticeId = ?PracticesAppPracticeId";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?PracticesAppPracticeId", nPracticesAppPracticeId }
            };
            return Client.GetValue<int>(query, parameters);
        }
        public string GetTimeZoneByMembershipUserName(string strMembershipUserName)
        {
            // UpdateTimeStampFields passes this value to CONVERT_TZ, so it should be a MySQL time
            // zone name. Update stores "" when none was given.
            string query = "SELECT TimeZone FROM {PracticesPrefix}Practices WHERE MembershipUserName = ?membershipusername";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?membershipusername", strMembershipUserName }
            };
            return Client.GetValue<string>(query, parameters);
        }
        /// <summary>
        /// New practices get CreatedDate from the database clock (NOW()), not from the web server.
        /// </summary>
        private void insert(string strName, string strMembershipUserName, string strMembershipPassword, bool bCloud, string strCloudTimeZone, bool biOsDevicesEnabled, int niPhoneDevices, int niPadDevices, bool bAuthenticationEnabled, bool bTwoFactorEnabled, int nDBClusterId, bool bUserCanRemoveCoverWellFromInvoice)
        {
            // Disabled is not in the column list, so a new practice takes whatever default the
            // column has. GroupId is also not set here; UpdateGroupId assigns it later.
            string query = "INSERT INTO {PracticesPrefix}Practices (Name, MembershipUserName, MembershipPassword, TimeZone, Cloud, CreatedDate, iOsDevicesEnabled, iPhoneDevices, iPadDevices, AuthenticationEnabled, TwoFactorEnabled, DBClusterId, UserCanRemoveCoverWellFromInvoice) values (?name, ?membershipusername, ?membershippassword, ?timeZone, ?cloud, NOW(), ?iOsDevicesEnabled, ?iPhoneDevices, ?iPadDevices, ?AuthenticationEnabled, ?TwoFactorEnabled, ?nDBClusterId, ?bUserCanRemoveCoverWellFromInvoice)";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?name", strName },
                { "?membershipusername", strMembershipUserName },
                { "?membershippassword", strMembershipPassword },
                { "?timeZone", strCloudTimeZone },
                { "?cloud", bCloud },
                { "?iOsDevicesEnabled", biOsDevicesEnabled },
                { "?iPhoneDevices", niPhoneDevices },
                { "?iPadDevices", niPadDevices },
                { "?AuthenticationEnabled", bAuthenticationEnabled },
                { "?TwoFactorEnabled", bTwoFactorEnabled },
                { "?nDBClusterId", nDBClusterId },
                { "?bUserCanRemoveCoverWellFromInvoice", bUserCanRemoveCoverWellFromInvoice }
            };
            // The row is identified afterwards by its membership user name. Update does not read
            // back the new id.
            Client.Execute(query, parameters);
        }
        /// <summary>
        /// Overwrites every listed column, including MembershipUserName and MembershipPassword, on
        /// the row with this id. DBClusterId is not among them.
        /// </summary>
        private void update(int nPracticeId, string strName, string strMembershipUserName, string strMembershipPassword, bool bCloud, string strCloudTimeZone, bool biOsDevicesEnabled, int niPhoneDevices, int niPadDevices, bool bAuthenticationEnabled, bool bTwoFactorEnabled, bool bUserCanRemoveCoverWellFromInvoice)
        {
            // MembershipUserName is rewritten with the same value it was found by in Update, so in
            // practice it does not change through this path.
            string query = "UPDATE {PracticesPrefix}Practices SET Name = ?name, MembershipUserName = ?membershipusername, MembershipPassword = ?membershippassword, TimeZone = ?timeZone, Cloud = ?cloud, iOsDevicesEnabled = ?iOsDevicesEnabled, iPhoneDevices = ?iPhoneDevices, iPadDevices = ?iPadDevices, AuthenticationEnabled = ?AuthenticationEnabled, TwoFactorEnabled = ?TwoFactorEnabled, UserCanRemoveCoverWellFromInvoice = ?bUserCanRemoveCoverWellFromInvoice WHERE PracticeId = ?practiceid";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?name", strName },
                { "?membershipusername", strMembershipUserName },
                { "?membershippassword", strMembershipPassword },
                { "?timeZone", strCloudTimeZone },
                { "?cloud", bCloud },
                { "?practiceid", nPracticeId },
                { "?iOsDevicesEnabled", biOsDevicesEnabled },
                { "?iPhoneDevices", niPhoneDevices },
                { "?iPadDevices", niPadDevices },
                { "?AuthenticationEnabled", bAuthenticationEnabled },
                { "?TwoFactorEnabled", bTwoFactorEnabled },
                { "?bUserCanRemoveCoverWellFromInvoice", bUserCanRemoveCoverWellFromInvoice }
            };
            // The WHERE uses the id found from the user name, so exactly the row that
            // GetIdByMembershipUserName matched is overwritten.
            Client.Execute(query, parameters);
        }
        /// <summary>
        /// Decides whether to prompt the user about a pending upgrade, and may update the user's
        /// last-check date and release-notes flag. The placeholder date 1900-01-01 means "no
        /// scheduled date" and "never checked".
        /// </summary>
        private DataRow getUpgradeInfo(string strCurrentVersion)
        {
            // These are the defaults when no pending action exists: action id 0 means no prompt,
            // and the 1900-01-01 scheduled date goes back to the caller unchanged.
            int nUpgradeActionId = 0;
            DateTime dScheduledDate = new DateTime(1900, 1, 1);
            string strVersion = "";
            // dCurrentDate starts from the web server clock and is replaced by the database's
            // currentdate when an upgrade action is pending.
            DateTime dCurrentDate = DateTime.Now;

            // Neither lookup takes an argument. Both read their values through Client's current
            // context: the pending upgrade action and the stored upgrade fields that
            // UpdateUpgradeInfo writes.
            DataRow dr = Client.UpgradeActions.GetPendingByMembershipUserName();
            DataRow drUpgradeInfo = Client.Users.GetUpgradeInfo();
            // Only the date part of the last check is used, so all comparisons below work per
            // calendar day.
            DateTime dUpgradeLastCheck = Convert.ToDateTime(drUpgradeInfo["upgradelastcheck"]).Date;
            // Both flags come from the same row as the last-check date and are returned as read
            // here, even if one of the writes below changes them.
            bool bReleaseNotesNoShow = Convert.ToBoolean(drUpgradeInfo["releasenotesnoshow"]);
            bool bTermsAndConditionsAgree = Convert.ToBoolean(drUpgradeInfo["termsandconditionsagree"]);
            if (dr != null)
            {
                // currentdate comes from the same row as the pending action, so the seven-day
                // window is measured on the database's clock rather than the web server's.
                dScheduledDate = Convert.ToDateTime(dr["scheduledate"]);
                strVersion = Convert.ToString(dr["version"]);
                dCurrentDate = Convert.ToDateTime(dr["currentdate"]);
                // The prompt only applies when the scheduled date is no more than 7 days ahead.
                // For example, scheduled on the 20th with today the 15th gives 5 days, which
                // passes. A date already in the past gives a negative number, which also passes.
                if ((dScheduledDate.Date - dCurrentDate.Date).TotalDays <= 7)
                {
                    Version vCurrentVersion = new Version(strCurrentVersion);
                    Version vVersion = new Version(strVersion);
                    if (vVersion > vCurrentVersion)
                    {
                        // Records today as the last check at most once a day.
                        if (dCurrentDate.Date != dUpgradeLastCheck.Date)
                        {
                            // Only the date moves to today. bReleaseNotesNoShow is written back
                            // with the value it already had.
                            Client.Users.UpdateUpgradeInfo(dCurrentDate, bReleaseNotesNoShow);
                        }
                        // The action id is returned, so the caller shows the prompt, only the
                        // first time in a day and only when release notes are not suppressed. The
                        // comparison uses dUpgradeLastCheck as read before the update above.
                        if (!bReleaseNotesNoShow && dCurrentDate.Date != dUpgradeLastCheck.Date)
                        {
                            // The id comes from the pending action row. Returning a non-zero id is
                            // what tells GetUpgradeInformation's caller to show the upgrade.
                            nUpgradeActionId = Convert.ToInt32(dr["id"]);
                        }
                    }
                }
            }

            // C# precedence groups this as (nUpgradeActionId == 0 & bTermsAndConditionsAgree) &&
            // (dUpgradeLastCheck.Year != 1900 | bReleaseNotesNoShow), because & and | bind tighter
            // than &&. When it holds, the last-check date goes back to 1900-01-01 and the
            // release-notes flag to false.
            if (nUpgradeActionId == 0 & bTermsAndConditionsAgree && dUpgradeLastCheck.Year != 1900 | bReleaseNotesNoShow)
            {
                // Writes the 1900-01-01 "never checked" date and clears the release-notes flag in
                // one call.
                Client.Users.UpdateUpgradeInfo(new DateTime(1900, 1, 1), false);
            }

            // The returned LastCheckDate and flags are the values read at the start, not those
            // written above.
            return new
            {
                UpgradeActionId = nUpgradeActionId,
                UpgradeActionScheduledDate = dScheduledDate,
                LastCheckDate = dUpgradeLastCheck,
                ReleaseNotesNoShow = bReleaseNotesNoShow,
                TermsAndConditionsAgree = bTermsAndConditionsAgree
            }.ToDataRow();
        }
        /// <summary>
        /// Converts one stored timestamp column, picked by keyField, of a practice's database from
        /// the practice's time zone to UTC. strPracticeId is looked up as the practice Name and
        /// must belong to an enabled practice. Only rows older than dtDate are converted, and each
        /// case should be run only once per practice, because running it again shifts the values
        /// again.
        /// </summary>
        public void UpdateTimeStampFields(string strPracticeId, int keyField, DateTime dtDate)
        {
            string strMembershipUserName = GetMembershipUserNameByName(strPracticeId);
            string strTimeZone = GetTimeZoneByMembershipUserName(strMembershipUserName);
            if (string.IsNullOrEmpty(strMembershipUserName))
            {
                throw new Exception("Practice not found");
            }
            if (string.IsNullOrEmpty(strTimeZone))
            {
                throw new Exception("TimeZone not found");
            }
            // The database name is lower-cased, and backticks in it are doubled before it is
            // wrapped in backticks, so the name stays one quoted identifier. For example, user
            // name "Abc" gives `jaltalio_abc`.
            string strDatabase = "`" + ("jaltalio_" + strMembershipUserName.ToLower()).Replace("`", "``") + "`";
            // The time zone is placed inside a quoted literal in the SQL text, so it is escaped
            // rather than bound. CONVERT_TZ returns NULL for a zone name the server does not know,
            // and that NULL is then written to the column.
            strTimeZone = MySqlHelper.EscapeString(strTimeZone);
            // Each case maps one number to one table and column. For example, keyField 3 with zone
            // 'America/Chicago' turns a createddate of 2020-01-15 10:00:00 into 2020-01-15
            // 16:00:00, because Chicago is UTC-6 in January.
            string query = "";
            switch (keyField)
            {
                // 2000-01-01 00:00:00 marks an unset date and is always left as it is. The ?dtDate
                // cutoff limits the update to rows written before the switch to UTC.
                case 1:
                    // Cases 1 and 2 cover the two dates of appointmentsync. Each call converts one
                    // column only, so converting a whole table takes one call per case number.
                    query = string.Format("UPDATE {0}.appointmentsync Set lastModifiedDate = CONVERT_TZ(lastModifiedDate, '{1}', 'UTC') WHERE lastModifiedDate <> '2000-01-01 00:00:00' and lastModifiedDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 2:
                    query = string.Format("UPDATE {0}.appointmentsync SET lastSyncedDate = CONVERT_TZ(lastSyncedDate, '{1}', 'UTC') WHERE lastSyncedDate <> '2000-01-01 00:00:00' and lastSyncedDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 3:
                    query = string.Format("UPDATE {0}.batchchecks SET createddate = CONVERT_TZ(createddate, '{1}', 'UTC') WHERE createddate <> '2000-01-01 00:00:00' and createddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 4:
                    query = string.Format("UPDATE {0}.batchchecks SET deleteddate = CONVERT_TZ(deleteddate, '{1}', 'UTC') WHERE deleteddate <> '2000-01-01 00:00:00' and deleteddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 5:
                    query = string.Format("UPDATE {0}.batchmessagedetails SET dateperformed = CONVERT_TZ(dateperformed, '{1}', 'UTC') WHERE dateperformed <> '2000-01-01 00:00:00' and dateperformed < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 6:
                    query = string.Format("UPDATE {0}.batchmessages SET entrydate = CONVERT_TZ(entrydate, '{1}', 'UTC') WHERE entrydate <> '2000-01-01 00:00:00' and entrydate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 7:
                    query = string.Format("UPDATE {0}.birthdayemailssent SET DateTimeSent = CONVERT_TZ(DateTimeSent, '{1}', 'UTC') WHERE DateTimeSent <> '2000-01-01 00:00:00' and DateTimeSent < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 8:
                    query = string.Format("UPDATE {0}.bookersync SET FromDate = CONVERT_TZ(FromDate, '{1}', 'UTC') WHERE FromDate <> '2000-01-01 00:00:00' and FromDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 9:
                    query = string.Format("UPDATE {0}.bookersync SET ToDate = CONVERT_TZ(ToDate, '{1}', 'UTC') WHERE ToDate <> '2000-01-01 00:00:00' and ToDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 10:
                    // cashdrawer has separate open and close dates, handled by cases 10 and 11.
                    // The close date is converted on its own even when the open date was converted
                    // earlier.
                    query = string.Format("UPDATE {0}.cashdrawer SET cashdraweropendate = CONVERT_TZ(cashdraweropendate, '{1}', 'UTC') WHERE cashdraweropendate <> '2000-01-01 00:00:00' and cashdraweropendate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 11:
                    query = string.Format("UPDATE {0}.cashdrawer SET cashdrawerclosedate = CONVERT_TZ(cashdrawerclosedate, '{1}', 'UTC') WHERE cashdrawerclosedate <> '2000-01-01 00:00:00' and cashdrawerclosedate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 12:
                    query = string.Format("UPDATE {0}.cdsrulesaudittrail SET actiondate = CONVERT_TZ(actiondate, '{1}', 'UTC') WHERE actiondate <> '2000-01-01 00:00:00' and actiondate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 13:
                    query = string.Format("UPDATE {0}.claimbatch SET creationdate = CONVERT_TZ(creationdate, '{1}', 'UTC') WHERE creationdate <> '2000-01-01 00:00:00' and creationdate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 14:
                    query = string.Format("UPDATE {0}.claimbatch SET lasttouched = CONVERT_TZ(lasttouched, '{1}', 'UTC') WHERE lasttouched <> '2000-01-01 00:00:00' and lasttouched < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 15:
                    query = string.Format("UPDATE {0}.clinicalallergies SET deletedate = CONVERT_TZ(deletedate, '{1}', 'UTC') WHERE deletedate <> '2000-01-01 00:00:00' and deletedate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 16:
                    query = string.Format("UPDATE {0}.clinicalaudittrail SET actiondate = CONVERT_TZ(actiondate, '{1}', 'UTC') WHERE actiondate <> '2000-01-01 00:00:00' and actiondate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 17:
                    query = string.Format("UPDATE {0}.clinicalcareplans SET CreateDate = CONVERT_TZ(CreateDate, '{1}', 'UTC') WHERE CreateDate <> '2000-01-01 00:00:00' and CreateDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 18:
                    query = string.Format("UPDATE {0}.clinicalcareplans SET DeletedDate = CONVERT_TZ(DeletedDate, '{1}', 'UTC') WHERE DeletedDate <> '2000-01-01 00:00:00' and DeletedDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 19:
                    query = string.Format("UPDATE {0}.clinicalcareteam SET CreateDate = CONVERT_TZ(CreateDate, '{1}', 'UTC') WHERE CreateDate <> '2000-01-01 00:00:00' and CreateDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 20:
                    query = string.Format("UPDATE {0}.clinicalcareteam SET DeletedDate = CONVERT_TZ(DeletedDate, '{1}', 'UTC') WHERE DeletedDate <> '2000-01-01 00:00:00' and DeletedDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 21:
                    query = string.Format("UPDATE {0}.clinicalchiefcomplaints SET deletedate = CONVERT_TZ(deletedate, '{1}', 'UTC') WHERE deletedate <> '2000-01-01 00:00:00' and deletedate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 22:
                    query = string.Format("UPDATE {0}.clinicalcognitivefunctioningstatus SET CreateDate = CONVERT_TZ(CreateDate, '{1}', 'UTC') WHERE CreateDate <> '2000-01-01 00:00:00' and CreateDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 23:
                    query = string.Format("UPDATE {0}.clinicalcognitivefunctioningstatus SET DeletedDate = CONVERT_TZ(DeletedDate, '{1}', 'UTC') WHERE DeletedDate <> '2000-01-01 00:00:00' and DeletedDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 24:
                    query = string.Format("UPDATE {0}.clinicaldiagnoses SET deleteddate = CONVERT_TZ(deleteddate, '{1}', 'UTC') WHERE deleteddate <> '2000-01-01 00:00:00' and deleteddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 25:
                    query = string.Format("UPDATE {0}.clinicaldiagtestspending SET CreateDate = CONVERT_TZ(CreateDate, '{1}', 'UTC') WHERE CreateDate <> '2000-01-01 00:00:00' and CreateDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 26:
                    query = string.Format("UPDATE {0}.clinicaldiagtestspending SET DeletedDate = CONVERT_TZ(DeletedDate, '{1}', 'UTC') WHERE DeletedDate <> '2000-01-01 00:00:00' and DeletedDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 27:
                    query = string.Format("UPDATE {0}.clinicaldocuments SET createddate = CONVERT_TZ(createddate, '{1}', 'UTC') WHERE createddate <> '2000-01-01 00:00:00' and createddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 28:
                    query = string.Format("UPDATE {0}.clinicaldocuments SET deleteddate = CONVERT_TZ(deleteddate, '{1}', 'UTC') WHERE deleteddate <> '2000-01-01 00:00:00' and deleteddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 29:
                    query = string.Format("UPDATE {0}.clinicalfacials SET deleteddate = CONVERT_TZ(deleteddate, '{1}', 'UTC') WHERE deleteddate <> '2000-01-01 00:00:00' and deleteddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 30:
                    query = string.Format("UPDATE {0}.clinicalfamilyhistory SET deleteddate = CONVERT_TZ(deleteddate, '{1}', 'UTC') WHERE deleteddate <> '2000-01-01 00:00:00' and deleteddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 31:
                    query = string.Format("UPDATE {0}.clinicalfuturescheduledtests SET CreateDate = CONVERT_TZ(CreateDate, '{1}', 'UTC') WHERE CreateDate <> '2000-01-01 00:00:00' and CreateDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 32:
                    query = string.Format("UPDATE {0}.clinicalfuturescheduledtests SET DeletedDate = CONVERT_TZ(DeletedDate, '{1}', 'UTC') WHERE DeletedDate <> '2000-01-01 00:00:00' and DeletedDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 33:
                    query = string.Format("UPDATE {0}.clinicalhospitalizations SET deleteddate = CONVERT_TZ(deleteddate, '{1}', 'UTC') WHERE deleteddate <> '2000-01-01 00:00:00' and deleteddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 34:
                    query = string.Format("UPDATE {0}.clinicalimmunizations SET deleteddate = CONVERT_TZ(deleteddate, '{1}', 'UTC') WHERE deleteddate <> '2000-01-01 00:00:00' and deleteddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 35:
                    query = string.Format("UPDATE {0}.clinicalimplants SET deleteddate = CONVERT_TZ(deleteddate, '{1}', 'UTC') WHERE deleteddate <> '2000-01-01 00:00:00' and deleteddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 36:
                    query = string.Format("UPDATE {0}.clinicalinjectablelots SET deleteddate = CONVERT_TZ(deleteddate, '{1}', 'UTC') WHERE deleteddate <> '2000-01-01 00:00:00' and deleteddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 37:
                    query = string.Format("UPDATE {0}.clinicalinjectables SET deleteddate = CONVERT_TZ(deleteddate, '{1}', 'UTC') WHERE deleteddate <> '2000-01-01 00:00:00' and deleteddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 38:
                    query = string.Format("UPDATE {0}.clinicalinjectionsites SET deleteddate = CONVERT_TZ(deleteddate, '{1}', 'UTC') WHERE deleteddate <> '2000-01-01 00:00:00' and deleteddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 39:
                    query = string.Format("UPDATE {0}.clinicalinstructions SET CreateDate = CONVERT_TZ(CreateDate, '{1}', 'UTC') WHERE CreateDate <> '2000-01-01 00:00:00' and CreateDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 40:
                    query = string.Format("UPDATE {0}.clinicalinstructions SET DeletedDate = CONVERT_TZ(DeletedDate, '{1}', 'UTC') WHERE DeletedDate <> '2000-01-01 00:00:00' and DeletedDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 41:
                    query = string.Format("UPDATE {0}.clinicallasertreatments SET deleteddate = CONVERT_TZ(deleteddate, '{1}', 'UTC') WHERE deleteddate <> '2000-01-01 00:00:00' and deleteddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 42:
                    query = string.Format("UPDATE {0}.clinicallipomeasurements SET deleteddate = CONVERT_TZ(deleteddate, '{1}', 'UTC') WHERE deleteddate <> '2000-01-01 00:00:00' and deleteddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 43:
                    query = string.Format("UPDATE {0}.clinicalmassages SET deleteddate = CONVERT_TZ(deleteddate, '{1}', 'UTC') WHERE deleteddate <> '2000-01-01 00:00:00' and deleteddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 44:
                    query = string.Format("UPDATE {0}.clinicalmedavoid SET deleteddate = CONVERT_TZ(deleteddate, '{1}', 'UTC') WHERE deleteddate <> '2000-01-01 00:00:00' and deleteddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 45:
                    query = string.Format("UPDATE {0}.clinicalmedications SET deleteddate = CONVERT_TZ(deleteddate, '{1}', 'UTC') WHERE deleteddate <> '2000-01-01 00:00:00' and deleteddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 46:
                    query = string.Format("UPDATE {0}.clinicalmicroderms SET deleteddate = CONVERT_TZ(deleteddate, '{1}', 'UTC') WHERE deleteddate <> '2000-01-01 00:00:00' and deleteddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 47:
                    query = string.Format("UPDATE {0}.clinicalotherproviders SET deleteddate = CONVERT_TZ(deleteddate, '{1}', 'UTC') WHERE deleteddate <> '2000-01-01 00:00:00' and deleteddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 48:
                    query = string.Format("UPDATE {0}.clinicalpastsurgeries SET deleteddate = CONVERT_TZ(deleteddate, '{1}', 'UTC') WHERE deleteddate <> '2000-01-01 00:00:00' and deleteddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 49:
                    query = string.Format("UPDATE {0}.clinicalpeels SET deleteddate = CONVERT_TZ(deleteddate, '{1}', 'UTC') WHERE deleteddate <> '2000-01-01 00:00:00' and deleteddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 50:
                    query = string.Format("UPDATE {0}.clinicalproblems SET deleteddate = CONVERT_TZ(deleteddate, '{1}', 'UTC') WHERE deleteddate <> '2000-01-01 00:00:00' and deleteddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 51:
                    query = string.Format("UPDATE {0}.clinicalprocedures SET deleteddate = CONVERT_TZ(deleteddate, '{1}', 'UTC') WHERE deleteddate <> '2000-01-01 00:00:00' and deleteddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 52:
                    query = string.Format("UPDATE {0}.clinicalproducts SET deleteddate = CONVERT_TZ(deleteddate, '{1}', 'UTC') WHERE deleteddate <> '2000-01-01 00:00:00' and deleteddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 53:
                    query = string.Format("UPDATE {0}.clinicalreferralsotherproviders SET CreateDate = CONVERT_TZ(CreateDate, '{1}', 'UTC') WHERE CreateDate <> '2000-01-01 00:00:00' and CreateDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 54:
                    // The SET names DeletedDate while CONVERT_TZ and the WHERE use deleteddate.
                    // These are the same column, because MySQL column names are not case
                    // sensitive.
                    query = string.Format("UPDATE {0}.clinicalreferralsotherproviders SET DeletedDate = CONVERT_TZ(deleteddate, '{1}', 'UTC') WHERE deleteddate <> '2000-01-01 00:00:00' and deleteddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 55:
                    query = string.Format("UPDATE {0}.clinicalsocialhistory SET deleteddate = CONVERT_TZ(deleteddate, '{1}', 'UTC') WHERE deleteddate <> '2000-01-01 00:00:00' and deleteddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 56:
                    query = string.Format("UPDATE {0}.clinicalsurgeries SET deleteddate = CONVERT_TZ(deleteddate, '{1}', 'UTC') WHERE deleteddate <> '2000-01-01 00:00:00' and deleteddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 57:
                    query = string.Format("UPDATE {0}.clinicaltefillvolumerecords SET deleteddate = CONVERT_TZ(deleteddate, '{1}', 'UTC') WHERE deleteddate <> '2000-01-01 00:00:00' and deleteddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 58:
                    query = string.Format("UPDATE {0}.clinicaltissueexpanders SET deleteddate = CONVERT_TZ(deleteddate, '{1}', 'UTC') WHERE deleteddate <> '2000-01-01 00:00:00' and deleteddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 59:
                    query = string.Format("UPDATE {0}.clinicalvitalsigns SET deleteddate = CONVERT_TZ(deleteddate, '{1}', 'UTC') WHERE deleteddate <> '2000-01-01 00:00:00' and deleteddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 60:
                    query = string.Format("UPDATE {0}.clinicalwaxings SET deleteddate = CONVERT_TZ(deleteddate, '{1}', 'UTC') WHERE deleteddate <> '2000-01-01 00:00:00' and deleteddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 61:
                    query = string.Format("UPDATE {0}.configmyappointmentnow SET LastSynched = CONVERT_TZ(LastSynched, '{1}', 'UTC') WHERE LastSynched <> '2000-01-01 00:00:00' and LastSynched < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 62:
                    query = string.Format("UPDATE {0}.configprocedurecategoryquickpick SET createDateTime = CONVERT_TZ(createDateTime, '{1}', 'UTC') WHERE createDateTime <> '2000-01-01 00:00:00' and createDateTime < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 63:
                    query = string.Format("UPDATE {0}.configprocedurecategoryquickpick SET disabledDateTime = CONVERT_TZ(disabledDateTime, '{1}', 'UTC') WHERE disabledDateTime <> '2000-01-01 00:00:00' and disabledDateTime < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 64:
                    query = string.Format("UPDATE {0}.datasetcaching SET lastmodified = CONVERT_TZ(lastmodified, '{1}', 'UTC') WHERE lastmodified <> '2000-01-01 00:00:00' and lastmodified < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 65:
                    query = string.Format("UPDATE {0}.dbscripts SET dateexecuted = CONVERT_TZ(dateexecuted, '{1}', 'UTC') WHERE dateexecuted <> '2000-01-01 00:00:00' and dateexecuted < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 66:
                    query = string.Format("UPDATE {0}.deletedphotos SET DeletedDate = CONVERT_TZ(DeletedDate, '{1}', 'UTC') WHERE DeletedDate <> '2000-01-01 00:00:00' and DeletedDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 67:
                    query = string.Format("UPDATE {0}.documenttemplates SET LastModified = CONVERT_TZ(LastModified, '{1}', 'UTC') WHERE LastModified <> '2000-01-01 00:00:00' and LastModified < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 68:
                    query = string.Format("UPDATE {0}.documenttemplates SET LastUploadToMyJaltaLio = CONVERT_TZ(LastUploadToMyJaltaLio, '{1}', 'UTC') WHERE LastUploadToMyJaltaLio <> '2000-01-01 00:00:00' and LastUploadToMyJaltaLio < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 69:
                    query = string.Format("UPDATE {0}.eventtypereminderssent SET SentDateTime = CONVERT_TZ(SentDateTime, '{1}', 'UTC') WHERE SentDateTime <> '2000-01-01 00:00:00' and SentDateTime < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 70:
                    query = string.Format("UPDATE {0}.eventtypereminderssent SET DeletedDateTime = CONVERT_TZ(DeletedDateTime, '{1}', 'UTC') WHERE DeletedDateTime <> '2000-01-01 00:00:00' and DeletedDateTime < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 71:
                    query = string.Format("UPDATE {0}.faxes SET CreatedDate = CONVERT_TZ(CreatedDate, '{1}', 'UTC') WHERE CreatedDate <> '2000-01-01 00:00:00' and CreatedDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 72:
                    query = string.Format("UPDATE {0}.faxes SET SentDate = CONVERT_TZ(SentDate, '{1}', 'UTC') WHERE SentDate <> '2000-01-01 00:00:00' and SentDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 73:
                    query = string.Format("UPDATE {0}.faxes SET ErrorDate = CONVERT_TZ(ErrorDate, '{1}', 'UTC') WHERE ErrorDate <> '2000-01-01 00:00:00' and ErrorDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 74:
                    query = string.Format("UPDATE {0}.faxes SET CanceledDate = CONVERT_TZ(CanceledDate, '{1}', 'UTC') WHERE CanceledDate <> '2000-01-01 00:00:00' and CanceledDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 75:
                    query = string.Format("UPDATE {0}.faxesdownload SET ReceivedDate = CONVERT_TZ(ReceivedDate, '{1}', 'UTC') WHERE ReceivedDate <> '2000-01-01 00:00:00' and ReceivedDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 76:
                    query = string.Format("UPDATE {0}.giftcards SET createddate = CONVERT_TZ(createddate, '{1}', 'UTC') WHERE createddate <> '2000-01-01 00:00:00' and createddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 77:
                    query = string.Format("UPDATE {0}.giftcards SET deleteddate = CONVERT_TZ(deleteddate, '{1}', 'UTC') WHERE deleteddate <> '2000-01-01 00:00:00' and deleteddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 78:
                    query = string.Format("UPDATE {0}.giftcardshistory SET Date = CONVERT_TZ(Date, '{1}', 'UTC') WHERE Date <> '2000-01-01 00:00:00' and Date < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 79:
                    query = string.Format("UPDATE {0}.giftcardshistory SET EntryDate = CONVERT_TZ(EntryDate, '{1}', 'UTC') WHERE EntryDate <> '2000-01-01 00:00:00' and EntryDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 80:
                    query = string.Format("UPDATE {0}.globalsettings SET LexiLastUpdate = CONVERT_TZ(LexiLastUpdate, '{1}', 'UTC') WHERE LexiLastUpdate <> '2000-01-01 00:00:00' and LexiLastUpdate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 81:
                    query = string.Format("UPDATE {0}.globalsettings SET SureScriptsLastUpdate = CONVERT_TZ(SureScriptsLastUpdate, '{1}', 'UTC') WHERE SureScriptsLastUpdate <> '2000-01-01 00:00:00' and SureScriptsLastUpdate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 82:
                    query = string.Format("UPDATE {0}.hl7errors SET createdate = CONVERT_TZ(createdate, '{1}', 'UTC') WHERE createdate <> '2000-01-01 00:00:00' and createdate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 83:
                    query = string.Format("UPDATE {0}.hl7errors SET processdate = CONVERT_TZ(processdate, '{1}', 'UTC') WHERE processdate <> '2000-01-01 00:00:00' and processdate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 84:
                    query = string.Format("UPDATE {0}.hl7messageservererrormessages SET createdate = CONVERT_TZ(createdate, '{1}', 'UTC') WHERE createdate <> '2000-01-01 00:00:00' and createdate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 85:
                    query = string.Format("UPDATE {0}.hl7messageserveroutgoingmessages SET createdate = CONVERT_TZ(createdate, '{1}', 'UTC') WHERE createdate <> '2000-01-01 00:00:00' and createdate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 86:
                    query = string.Format("UPDATE {0}.hl7messageserverprocessedmessages SET createdate = CONVERT_TZ(createdate, '{1}', 'UTC') WHERE createdate <> '2000-01-01 00:00:00' and createdate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 87:
                    query = string.Format("UPDATE {0}.hl7messageserverqueuemessages SET createdate = CONVERT_TZ(createdate, '{1}', 'UTC') WHERE createdate <> '2000-01-01 00:00:00' and createdate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 88:
                    query = string.Format("UPDATE {0}.hl7messageserverqueuemessages SET LastUpdated = CONVERT_TZ(LastUpdated, '{1}', 'UTC') WHERE LastUpdated <> '2000-01-01 00:00:00' and LastUpdated < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 89:
                    query = string.Format("UPDATE {0}.hl7messageserverqueuemessages SET HiddenDate = CONVERT_TZ(HiddenDate, '{1}', 'UTC') WHERE HiddenDate <> '2000-01-01 00:00:00' and HiddenDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 90:
                    // Cases 90 to 100 convert the per-list sync markers of hl7messageservers, one
                    // column per case.
                    query = string.Format("UPDATE {0}.hl7messageservers SET RegistrationFieldInfoLastSynched = CONVERT_TZ(RegistrationFieldInfoLastSynched, '{1}', 'UTC') WHERE RegistrationFieldInfoLastSynched <> '2000-01-01 00:00:00' and RegistrationFieldInfoLastSynched < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 91:
                    query = string.Format("UPDATE {0}.hl7messageservers SET FamilyHistoryDescriptionsLastSynched = CONVERT_TZ(FamilyHistoryDescriptionsLastSynched, '{1}', 'UTC') WHERE FamilyHistoryDescriptionsLastSynched <> '2000-01-01 00:00:00' and FamilyHistoryDescriptionsLastSynched < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 92:
                    query = string.Format("UPDATE {0}.hl7messageservers SET SocialHistoryDescriptionsLastSynched = CONVERT_TZ(SocialHistoryDescriptionsLastSynched, '{1}', 'UTC') WHERE SocialHistoryDescriptionsLastSynched <> '2000-01-01 00:00:00' and SocialHistoryDescriptionsLastSynched < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 93:
                    query = string.Format("UPDATE {0}.hl7messageservers SET ConsentFormsLastSynched = CONVERT_TZ(ConsentFormsLastSynched, '{1}', 'UTC') WHERE ConsentFormsLastSynched <> '2000-01-01 00:00:00' and ConsentFormsLastSynched < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 94:
                    query = string.Format("UPDATE {0}.hl7messageservers SET OccupationsLastSynched = CONVERT_TZ(OccupationsLastSynched, '{1}', 'UTC') WHERE OccupationsLastSynched <> '2000-01-01 00:00:00' and OccupationsLastSynched < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 95:
                    query = string.Format("UPDATE {0}.hl7messageservers SET MedicalConditionsLastSynched = CONVERT_TZ(MedicalConditionsLastSynched, '{1}', 'UTC') WHERE MedicalConditionsLastSynched <> '2000-01-01 00:00:00' and MedicalConditionsLastSynched < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 96:
                    query = string.Format("UPDATE {0}.hl7messageservers SET UsersLastSynched = CONVERT_TZ(UsersLastSynched, '{1}', 'UTC') WHERE UsersLastSynched <> '2000-01-01 00:00:00' and UsersLastSynched < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 97:
                    query = string.Format("UPDATE {0}.hl7messageservers SET InsurancePlansLastSynced = CONVERT_TZ(InsurancePlansLastSynced, '{1}', 'UTC') WHERE InsurancePlansLastSynced <> '2000-01-01 00:00:00' and InsurancePlansLastSynced < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 98:
                    query = string.Format("UPDATE {0}.hl7messageservers SET ReferringDoctorsLastSynced = CONVERT_TZ(ReferringDoctorsLastSynced, '{1}', 'UTC') WHERE ReferringDoctorsLastSynced <> '2000-01-01 00:00:00' and ReferringDoctorsLastSynced < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 99:
                    query = string.Format("UPDATE {0}.hl7messageservers SET ReferralSourcesLastSynced = CONVERT_TZ(ReferralSourcesLastSynced, '{1}', 'UTC') WHERE ReferralSourcesLastSynced <> '2000-01-01 00:00:00' and ReferralSourcesLastSynced < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 100:
                    query = string.Format("UPDATE {0}.hl7messageservers SET ReferralSourceItemsLastSynced = CONVERT_TZ(ReferralSourceItemsLastSynced, '{1}', 'UTC') WHERE ReferralSourceItemsLastSynced <> '2000-01-01 00:00:00' and ReferralSourceItemsLastSynced < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 101:
                    query = string.Format("UPDATE {0}.inventoryadjustments SET Adjustdatetime = CONVERT_TZ(Adjustdatetime, '{1}', 'UTC') WHERE Adjustdatetime <> '2000-01-01 00:00:00' and Adjustdatetime < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 102:
                    query = string.Format("UPDATE {0}.inventoryadjustments SET DeletedDate = CONVERT_TZ(DeletedDate, '{1}', 'UTC') WHERE DeletedDate <> '2000-01-01 00:00:00' and DeletedDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 103:
                    query = string.Format("UPDATE {0}.inventorybyconsignments SET DeletedDate = CONVERT_TZ(DeletedDate, '{1}', 'UTC') WHERE DeletedDate <> '2000-01-01 00:00:00' and DeletedDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 104:
                    query = string.Format("UPDATE {0}.myjaltaliosynchistory SET TimeStamp = CONVERT_TZ(TimeStamp, '{1}', 'UTC') WHERE TimeStamp <> '2000-01-01 00:00:00' and TimeStamp < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 105:
                    query = string.Format("UPDATE {0}.newlooknowleadresults SET NewLookNowRenderedDate = CONVERT_TZ(NewLookNowRenderedDate, '{1}', 'UTC') WHERE NewLookNowRenderedDate <> '2000-01-01 00:00:00' and NewLookNowRenderedDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 106:
                    query = string.Format("UPDATE {0}.newlooknowleadresults SET DownloadedDate = CONVERT_TZ(DownloadedDate, '{1}', 'UTC') WHERE DownloadedDate <> '2000-01-01 00:00:00' and DownloadedDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 107:
                    query = string.Format("UPDATE {0}.newlooknowleads SET CreatedDate = CONVERT_TZ(CreatedDate, '{1}', 'UTC') WHERE CreatedDate <> '2000-01-01 00:00:00' and CreatedDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 108:
                    query = string.Format("UPDATE {0}.newlooknowleads SET NewLookNowRenderedDate = CONVERT_TZ(NewLookNowRenderedDate, '{1}', 'UTC') WHERE NewLookNowRenderedDate <> '2000-01-01 00:00:00' and NewLookNowRenderedDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 109:
                    query = string.Format("UPDATE {0}.newlooknowleads SET ResultsDownloadedDate = CONVERT_TZ(ResultsDownloadedDate, '{1}', 'UTC') WHERE ResultsDownloadedDate <> '2000-01-01 00:00:00' and ResultsDownloadedDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 110:
                    query = string.Format("UPDATE {0}.newlooknowleads SET ResultNotReceivedDate = CONVERT_TZ(ResultNotReceivedDate, '{1}', 'UTC') WHERE ResultNotReceivedDate <> '2000-01-01 00:00:00' and ResultNotReceivedDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 111:
                    query = string.Format("UPDATE {0}.occupation SET lastmodified = CONVERT_TZ(lastmodified, '{1}', 'UTC') WHERE lastmodified <> '2000-01-01 00:00:00' and lastmodified < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 112:
                    query = string.Format("UPDATE {0}.officeappointments SET createdate = CONVERT_TZ(createdate, '{1}', 'UTC') WHERE createdate <> '2000-01-01 00:00:00' and createdate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 113:
                    query = string.Format("UPDATE {0}.officeappointments SET deleteddate = CONVERT_TZ(deleteddate, '{1}', 'UTC') WHERE deleteddate <> '2000-01-01 00:00:00' and deleteddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 114:
                    query = string.Format("UPDATE {0}.onlineappointments SET CreatedDate = CONVERT_TZ(CreatedDate, '{1}', 'UTC') WHERE CreatedDate <> '2000-01-01 00:00:00' and CreatedDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 115:
                    query = string.Format("UPDATE {0}.onlineappointments SET ExpiredDate = CONVERT_TZ(ExpiredDate, '{1}', 'UTC') WHERE ExpiredDate <> '2000-01-01 00:00:00' and ExpiredDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 116:
                    query = string.Format("UPDATE {0}.orderservices SET receiveddate = CONVERT_TZ(receiveddate, '{1}', 'UTC') WHERE receiveddate <> '2000-01-01 00:00:00' and receiveddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 117:
                    query = string.Format("UPDATE {0}.patientaccessrights SET createddate = CONVERT_TZ(createddate, '{1}', 'UTC') WHERE createddate <> '2000-01-01 00:00:00' and createddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 118:
                    query = string.Format("UPDATE {0}.patientaccessrights SET deleteddate = CONVERT_TZ(deleteddate, '{1}', 'UTC') WHERE deleteddate <> '2000-01-01 00:00:00' and deleteddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 119:
                    query = string.Format("UPDATE {0}.patientappointmentchanges SET changetime = CONVERT_TZ(changetime, '{1}', 'UTC') WHERE changetime <> '2000-01-01 00:00:00' and changetime < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 120:
                    query = string.Format("UPDATE {0}.patientappointmentchanges SET canceltime = CONVERT_TZ(canceltime, '{1}', 'UTC') WHERE canceltime <> '2000-01-01 00:00:00' and canceltime < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 121:
                    query = string.Format("UPDATE {0}.patientappointmentchanges SET checkintime = CONVERT_TZ(checkintime, '{1}', 'UTC') WHERE checkintime <> '2000-01-01 00:00:00' and checkintime < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 122:
                    query = string.Format("UPDATE {0}.patientappointmentchanges SET checkouttime = CONVERT_TZ(checkouttime, '{1}', 'UTC') WHERE checkouttime <> '2000-01-01 00:00:00' and checkouttime < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 123:
                    query = string.Format("UPDATE {0}.patientappointmentchanges SET createdate = CONVERT_TZ(createdate, '{1}', 'UTC') WHERE createdate <> '2000-01-01 00:00:00' and createdate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 124:
                    query = string.Format("UPDATE {0}.patientappointmentchanges SET lastwfchange = CONVERT_TZ(lastwfchange, '{1}', 'UTC') WHERE lastwfchange <> '2000-01-01 00:00:00' and lastwfchange < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 125:
                    query = string.Format("UPDATE {0}.patientappointmentchanges SET confirmed = CONVERT_TZ(confirmed, '{1}', 'UTC') WHERE confirmed <> '2000-01-01 00:00:00' and confirmed < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 126:
                    query = string.Format("UPDATE {0}.patientappointmentchanges SET DeletedDate = CONVERT_TZ(DeletedDate, '{1}', 'UTC') WHERE DeletedDate <> '2000-01-01 00:00:00' and DeletedDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 127:
                    query = string.Format("UPDATE {0}.patientappointmentchanges SET EmailReminderDate = CONVERT_TZ(EmailReminderDate, '{1}', 'UTC') WHERE EmailReminderDate <> '2000-01-01 00:00:00' and EmailReminderDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 128:
                    query = string.Format("UPDATE {0}.patientappointmentchanges SET TextReminderDate = CONVERT_TZ(TextReminderDate, '{1}', 'UTC') WHERE TextReminderDate <> '2000-01-01 00:00:00' and TextReminderDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 129:
                    query = string.Format("UPDATE {0}.patientappointmentconfirmationcode SET completeddate = CONVERT_TZ(completeddate, '{1}', 'UTC') WHERE completeddate <> '2000-01-01 00:00:00' and completeddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 130:
                    query = string.Format("UPDATE {0}.patientappointmentconfirmationcode SET deleteddate = CONVERT_TZ(deleteddate, '{1}', 'UTC') WHERE deleteddate <> '2000-01-01 00:00:00' and deleteddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 131:
                    // Cases 131 to 144 convert the patientappointments timestamps. Cases 119 to
                    // 128 do the same for the columns of patientappointmentchanges.
                    query = string.Format("UPDATE {0}.patientappointments SET canceltime = CONVERT_TZ(canceltime, '{1}', 'UTC') WHERE canceltime <> '2000-01-01 00:00:00' and canceltime < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 132:
                    query = string.Format("UPDATE {0}.patientappointments SET checkintime = CONVERT_TZ(checkintime, '{1}', 'UTC') WHERE checkintime <> '2000-01-01 00:00:00' and checkintime < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 133:
                    query = string.Format("UPDATE {0}.patientappointments SET checkouttime = CONVERT_TZ(checkouttime, '{1}', 'UTC') WHERE checkouttime <> '2000-01-01 00:00:00' and checkouttime < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 134:
                    query = string.Format("UPDATE {0}.patientappointments SET createdate = CONVERT_TZ(createdate, '{1}', 'UTC') WHERE createdate <> '2000-01-01 00:00:00' and createdate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 135:
                    query = string.Format("UPDATE {0}.patientappointments SET lastwfchange = CONVERT_TZ(lastwfchange, '{1}', 'UTC') WHERE lastwfchange <> '2000-01-01 00:00:00' and lastwfchange < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 136:
                    query = string.Format("UPDATE {0}.patientappointments SET confirmed = CONVERT_TZ(confirmed, '{1}', 'UTC') WHERE confirmed <> '2000-01-01 00:00:00' and confirmed < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 137:
                    query = string.Format("UPDATE {0}.patientappointments SET emailreminderdate = CONVERT_TZ(emailreminderdate, '{1}', 'UTC') WHERE emailreminderdate <> '2000-01-01 00:00:00' and emailreminderdate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 138:
                    query = string.Format("UPDATE {0}.patientappointments SET textreminderdate = CONVERT_TZ(textreminderdate, '{1}', 'UTC') WHERE textreminderdate <> '2000-01-01 00:00:00' and textreminderdate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 139:
                    query = string.Format("UPDATE {0}.patientappointments SET printenvelopedate = CONVERT_TZ(printenvelopedate, '{1}', 'UTC') WHERE printenvelopedate <> '2000-01-01 00:00:00' and printenvelopedate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 140:
                    query = string.Format("UPDATE {0}.patientappointments SET printlabeldate = CONVERT_TZ(printlabeldate, '{1}', 'UTC') WHERE printlabeldate <> '2000-01-01 00:00:00' and printlabeldate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 141:
                    query = string.Format("UPDATE {0}.patientappointments SET DeletedDate = CONVERT_TZ(DeletedDate, '{1}', 'UTC') WHERE DeletedDate <> '2000-01-01 00:00:00' and DeletedDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 142:
                    query = string.Format("UPDATE {0}.patientappointments SET SurveyReminderDate = CONVERT_TZ(SurveyReminderDate, '{1}', 'UTC') WHERE SurveyReminderDate <> '2000-01-01 00:00:00' and SurveyReminderDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 143:
                    query = string.Format("UPDATE {0}.patientappointments SET ConfirmationCleared = CONVERT_TZ(ConfirmationCleared, '{1}', 'UTC') WHERE ConfirmationCleared <> '2000-01-01 00:00:00' and ConfirmationCleared < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 144:
                    query = string.Format("UPDATE {0}.patientappointments SET LastUpdatedDate = CONVERT_TZ(LastUpdatedDate, '{1}', 'UTC') WHERE LastUpdatedDate <> '2000-01-01 00:00:00' and LastUpdatedDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 145:
                    query = string.Format("UPDATE {0}.patientawardpoints SET DeletedDate = CONVERT_TZ(DeletedDate, '{1}', 'UTC') WHERE DeletedDate <> '2000-01-01 00:00:00' and DeletedDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 146:
                    query = string.Format("UPDATE {0}.patientbillpayments SET createddate = CONVERT_TZ(createddate, '{1}', 'UTC') WHERE createddate <> '2000-01-01 00:00:00' and createddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 147:
                    query = string.Format("UPDATE {0}.patientbillpayments SET lockeddate = CONVERT_TZ(lockeddate, '{1}', 'UTC') WHERE lockeddate <> '2000-01-01 00:00:00' and lockeddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 148:
                    query = string.Format("UPDATE {0}.patientbillpayments SET deleteddate = CONVERT_TZ(deleteddate, '{1}', 'UTC') WHERE deleteddate <> '2000-01-01 00:00:00' and deleteddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 149:
                    query = string.Format("UPDATE {0}.patientbillpaymentshistory SET createddate = CONVERT_TZ(createddate, '{1}', 'UTC') WHERE createddate <> '2000-01-01 00:00:00' and createddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 150:
                    query = string.Format("UPDATE {0}.patientbillpaymentshistory SET lockeddate = CONVERT_TZ(lockeddate, '{1}', 'UTC') WHERE lockeddate <> '2000-01-01 00:00:00' and lockeddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 151:
                    query = string.Format("UPDATE {0}.patientbills SET deleteddate = CONVERT_TZ(deleteddate, '{1}', 'UTC') WHERE deleteddate <> '2000-01-01 00:00:00' and deleteddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 152:
                    query = string.Format("UPDATE {0}.patientbills SET lastprinted = CONVERT_TZ(lastprinted, '{1}', 'UTC') WHERE lastprinted <> '2000-01-01 00:00:00' and lastprinted < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 153:
                    query = string.Format("UPDATE {0}.patientbills SET lockeddate = CONVERT_TZ(lockeddate, '{1}', 'UTC') WHERE lockeddate <> '2000-01-01 00:00:00' and lockeddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 154:
                    query = string.Format("UPDATE {0}.patientbills SET VoidedDate = CONVERT_TZ(VoidedDate, '{1}', 'UTC') WHERE VoidedDate <> '2000-01-01 00:00:00' and VoidedDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 155:
                    query = string.Format("UPDATE {0}.patientbillsclaimprocessing SET DateSent = CONVERT_TZ(DateSent, '{1}', 'UTC') WHERE DateSent <> '2000-01-01 00:00:00' and DateSent < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 156:
                    query = string.Format("UPDATE {0}.patientbillslockslog SET actiondate = CONVERT_TZ(actiondate, '{1}', 'UTC') WHERE actiondate <> '2000-01-01 00:00:00' and actiondate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 157:
                    query = string.Format("UPDATE {0}.patientcharges SET sentdate = CONVERT_TZ(sentdate, '{1}', 'UTC') WHERE sentdate <> '2000-01-01 00:00:00' and sentdate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 158:
                    query = string.Format("UPDATE {0}.patientcharges SET deleteddate = CONVERT_TZ(deleteddate, '{1}', 'UTC') WHERE deleteddate <> '2000-01-01 00:00:00' and deleteddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 159:
                    query = string.Format("UPDATE {0}.patientcharges SET createdate = CONVERT_TZ(createdate, '{1}', 'UTC') WHERE createdate <> '2000-01-01 00:00:00' and createdate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 160:
                    query = string.Format("UPDATE {0}.patientcharges SET printeddate = CONVERT_TZ(printeddate, '{1}', 'UTC') WHERE printeddate <> '2000-01-01 00:00:00' and printeddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 161:
                    query = string.Format("UPDATE {0}.patientclinicalreminders SET CreatedDate = CONVERT_TZ(CreatedDate, '{1}', 'UTC') WHERE CreatedDate <> '2000-01-01 00:00:00' and CreatedDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 162:
                    query = string.Format("UPDATE {0}.patientclinicalreminders SET DeletedDate = CONVERT_TZ(DeletedDate, '{1}', 'UTC') WHERE DeletedDate <> '2000-01-01 00:00:00' and DeletedDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 163:
                    query = string.Format("UPDATE {0}.patientclinicalreminders SET CompletedDate = CONVERT_TZ(CompletedDate, '{1}', 'UTC') WHERE CompletedDate <> '2000-01-01 00:00:00' and CompletedDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 164:
                    query = string.Format("UPDATE {0}.patientclinicalreminders SET DimissedDate = CONVERT_TZ(DimissedDate, '{1}', 'UTC') WHERE DimissedDate <> '2000-01-01 00:00:00' and DimissedDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 165:
                    query = string.Format("UPDATE {0}.patientcommunications SET deleteddate = CONVERT_TZ(deleteddate, '{1}', 'UTC') WHERE deleteddate <> '2000-01-01 00:00:00' and deleteddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 167:
                    query = string.Format("UPDATE {0}.patientcreditdetail SET Date = CONVERT_TZ(Date, '{1}', 'UTC') WHERE Date <> '2000-01-01 00:00:00' and Date < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 168:
                    query = string.Format("UPDATE {0}.patientcreditdetail SET DeletedDate = CONVERT_TZ(DeletedDate, '{1}', 'UTC') WHERE DeletedDate <> '2000-01-01 00:00:00' and DeletedDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 169:
                    query = string.Format("UPDATE {0}.patientencounternotes SET createtime = CONVERT_TZ(createtime, '{1}', 'UTC') WHERE createtime <> '2000-01-01 00:00:00' and createtime < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 170:
                    query = string.Format("UPDATE {0}.patienthandouts SET deleteddate = CONVERT_TZ(deleteddate, '{1}', 'UTC') WHERE deleteddate <> '2000-01-01 00:00:00' and deleteddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 171:
                    query = string.Format("UPDATE {0}.patientinsuranceverifications SET VerificationDate = CONVERT_TZ(VerificationDate, '{1}', 'UTC') WHERE VerificationDate <> '2000-01-01 00:00:00' and VerificationDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 172:
                    query = string.Format("UPDATE {0}.patientmembershipplans SET CreatedDate = CONVERT_TZ(CreatedDate, '{1}', 'UTC') WHERE CreatedDate <> '2000-01-01 00:00:00' and CreatedDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 173:
                    query = string.Format("UPDATE {0}.patientmembershipplans SET CancelledDate = CONVERT_TZ(CancelledDate, '{1}', 'UTC') WHERE CancelledDate <> '2000-01-01 00:00:00' and CancelledDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 174:
                    query = string.Format("UPDATE {0}.patientnotes SET deleteddate = CONVERT_TZ(deleteddate, '{1}', 'UTC') WHERE deleteddate <> '2000-01-01 00:00:00' and deleteddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 175:
                    // Cases 175 and 176 convert the two dates kept in jaltaliocloud, with the same
                    // cutoff and unset-date rules as every other case.
                    query = string.Format("UPDATE {0}.jaltaliocloud SET PracticesServiceLicenseOffStartDate = CONVERT_TZ(PracticesServiceLicenseOffStartDate, '{1}', 'UTC') WHERE PracticesServiceLicenseOffStartDate <> '2000-01-01 00:00:00' and PracticesServiceLicenseOffStartDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 176:
                    query = string.Format("UPDATE {0}.jaltaliocloud SET MyJaltaLioMyAppointmentNowLastUploadDate = CONVERT_TZ(MyJaltaLioMyAppointmentNowLastUploadDate, '{1}', 'UTC') WHERE MyJaltaLioMyAppointmentNowLastUploadDate <> '2000-01-01 00:00:00' and MyJaltaLioMyAppointmentNowLastUploadDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 177:
                    query = string.Format("UPDATE {0}.patientpersonalinfo SET TransitionOfCareDate = CONVERT_TZ(TransitionOfCareDate, '{1}', 'UTC') WHERE TransitionOfCareDate <> '2000-01-01 00:00:00' and TransitionOfCareDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 178:
                    query = string.Format("UPDATE {0}.patientprecertificationcommunications SET deleteddate = CONVERT_TZ(deleteddate, '{1}', 'UTC') WHERE deleteddate <> '2000-01-01 00:00:00' and deleteddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 179:
                    query = string.Format("UPDATE {0}.patientprecertifications SET createddate = CONVERT_TZ(createddate, '{1}', 'UTC') WHERE createddate <> '2000-01-01 00:00:00' and createddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 180:
                    query = string.Format("UPDATE {0}.patientprecertifications SET completedddate = CONVERT_TZ(completedddate, '{1}', 'UTC') WHERE completedddate <> '2000-01-01 00:00:00' and completedddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 181:
                    query = string.Format("UPDATE {0}.patientprecertifications SET deleteddate = CONVERT_TZ(deleteddate, '{1}', 'UTC') WHERE deleteddate <> '2000-01-01 00:00:00' and deleteddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 182:
                    query = string.Format("UPDATE {0}.patientprescriptiondownloads SET DownloadDate = CONVERT_TZ(DownloadDate, '{1}', 'UTC') WHERE DownloadDate <> '2000-01-01 00:00:00' and DownloadDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 183:
                    query = string.Format("UPDATE {0}.patientprintouts SET printdatetime = CONVERT_TZ(printdatetime, '{1}', 'UTC') WHERE printdatetime <> '2000-01-01 00:00:00' and printdatetime < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 184:
                    query = string.Format("UPDATE {0}.patientprintouts SET deleteddate = CONVERT_TZ(deleteddate, '{1}', 'UTC') WHERE deleteddate <> '2000-01-01 00:00:00' and deleteddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 185:
                    query = string.Format("UPDATE {0}.patientproceduresofinterest2 SET EntryDate = CONVERT_TZ(EntryDate, '{1}', 'UTC') WHERE EntryDate <> '2000-01-01 00:00:00' and EntryDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 186:
                    query = string.Format("UPDATE {0}.patientquotes SET lastchanged = CONVERT_TZ(lastchanged, '{1}', 'UTC') WHERE lastchanged <> '2000-01-01 00:00:00' and lastchanged < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 187:
                    query = string.Format("UPDATE {0}.patientquotes SET deleteddate = CONVERT_TZ(deleteddate, '{1}', 'UTC') WHERE deleteddate <> '2000-01-01 00:00:00' and deleteddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 188:
                    query = string.Format("UPDATE {0}.patientquotes SET lastprinted = CONVERT_TZ(lastprinted, '{1}', 'UTC') WHERE lastprinted <> '2000-01-01 00:00:00' and lastprinted < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 189:
                    query = string.Format("UPDATE {0}.patientquotes SET lockeddate = CONVERT_TZ(lockeddate, '{1}', 'UTC') WHERE lockeddate <> '2000-01-01 00:00:00' and lockeddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 190:
                    query = string.Format("UPDATE {0}.patients SET createdate = CONVERT_TZ(createdate, '{1}', 'UTC') WHERE createdate <> '2000-01-01 00:00:00' and createdate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 191:
                    query = string.Format("UPDATE {0}.patients SET lastupdated = CONVERT_TZ(lastupdated, '{1}', 'UTC') WHERE lastupdated <> '2000-01-01 00:00:00' and lastupdated < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 192:
                    query = string.Format("UPDATE {0}.patients SET lastsent = CONVERT_TZ(lastsent, '{1}', 'UTC') WHERE lastsent <> '2000-01-01 00:00:00' and lastsent < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 193:
                    query = string.Format("UPDATE {0}.patients SET mxlastmodified = CONVERT_TZ(mxlastmodified, '{1}', 'UTC') WHERE mxlastmodified <> '2000-01-01 00:00:00' and mxlastmodified < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 194:
                    query = string.Format("UPDATE {0}.patientscarecredit SET LastCompletedDate = CONVERT_TZ(LastCompletedDate, '{1}', 'UTC') WHERE LastCompletedDate <> '2000-01-01 00:00:00' and LastCompletedDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 195:
                    query = string.Format("UPDATE {0}.patientselected SET SelectedDateTime = CONVERT_TZ(SelectedDateTime, '{1}', 'UTC') WHERE SelectedDateTime <> '2000-01-01 00:00:00' and SelectedDateTime < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 196:
                    query = string.Format("UPDATE {0}.patienttpsteps SET actiondate = CONVERT_TZ(actiondate, '{1}', 'UTC') WHERE actiondate <> '2000-01-01 00:00:00' and actiondate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 197:
                    query = string.Format("UPDATE {0}.patienttpsteps SET dateperformed = CONVERT_TZ(dateperformed, '{1}', 'UTC') WHERE dateperformed <> '2000-01-01 00:00:00' and dateperformed < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 198:
                    query = string.Format("UPDATE {0}.patienttreatmentplans SET deleteddate = CONVERT_TZ(deleteddate, '{1}', 'UTC') WHERE deleteddate <> '2000-01-01 00:00:00' and deleteddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 199:
                    query = string.Format("UPDATE {0}.patienttreatmentstagelog SET changetime = CONVERT_TZ(changetime, '{1}', 'UTC') WHERE changetime <> '2000-01-01 00:00:00' and changetime < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 200:
                    query = string.Format("UPDATE {0}.patienttreatmentstagelog SET deleteddate = CONVERT_TZ(deleteddate, '{1}', 'UTC') WHERE deleteddate <> '2000-01-01 00:00:00' and deleteddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 201:
                    query = string.Format("UPDATE {0}.patienttreatreasonplancancel SET entrydate = CONVERT_TZ(entrydate, '{1}', 'UTC') WHERE entrydate <> '2000-01-01 00:00:00' and entrydate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 202:
                    query = string.Format("UPDATE {0}.patienttreatreasonptexit SET entrydate = CONVERT_TZ(entrydate, '{1}', 'UTC') WHERE entrydate <> '2000-01-01 00:00:00' and entrydate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 203:
                    query = string.Format("UPDATE {0}.patienttreatreasonsurgcancel SET entrydate = CONVERT_TZ(entrydate, '{1}', 'UTC') WHERE entrydate <> '2000-01-01 00:00:00' and entrydate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 204:
                    query = string.Format("UPDATE {0}.payeezytransactions SET RequestDate = CONVERT_TZ(RequestDate, '{1}', 'UTC') WHERE RequestDate <> '2000-01-01 00:00:00' and RequestDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 205:
                    query = string.Format("UPDATE {0}.payeezytransactions SET ResponseDate = CONVERT_TZ(ResponseDate, '{1}', 'UTC') WHERE ResponseDate <> '2000-01-01 00:00:00' and ResponseDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 206:
                    query = string.Format("UPDATE {0}.paymentprocessingmgmt SET createddatetime = CONVERT_TZ(createddatetime, '{1}', 'UTC') WHERE createddatetime <> '2000-01-01 00:00:00' and createddatetime < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 207:
                    query = string.Format("UPDATE {0}.pendingprescriptionmessages SET PatientDOB = CONVERT_TZ(PatientDOB, '{1}', 'UTC') WHERE PatientDOB <> '2000-01-01 00:00:00' and PatientDOB < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 208:
                    query = string.Format("UPDATE {0}.prescriptiondetails SET expirationdate = CONVERT_TZ(expirationdate, '{1}', 'UTC') WHERE expirationdate <> '2000-01-01 00:00:00' and expirationdate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 209:
                    query = string.Format("UPDATE {0}.prescriptiondetails SET DeletedDate = CONVERT_TZ(DeletedDate, '{1}', 'UTC') WHERE DeletedDate <> '2000-01-01 00:00:00' and DeletedDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 210:
                    query = string.Format("UPDATE {0}.prescriptiondetails SET prescriptionchangeddate = CONVERT_TZ(prescriptionchangeddate, '{1}', 'UTC') WHERE prescriptionchangeddate <> '2000-01-01 00:00:00' and prescriptionchangeddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 211:
                    query = string.Format("UPDATE {0}.prescriptiondownloads SET LastPrescriptionDownload = CONVERT_TZ(LastPrescriptionDownload, '{1}', 'UTC') WHERE LastPrescriptionDownload <> '2000-01-01 00:00:00' and LastPrescriptionDownload < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 212:
                    query = string.Format("UPDATE {0}.prescriptiondownloads SET LastRefillDownload1 = CONVERT_TZ(LastRefillDownload1, '{1}', 'UTC') WHERE LastRefillDownload1 <> '2000-01-01 00:00:00' and LastRefillDownload1 < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 213:
                    query = string.Format("UPDATE {0}.prescriptiondownloads SET LastRefillDownload2 = CONVERT_TZ(LastRefillDownload2, '{1}', 'UTC') WHERE LastRefillDownload2 <> '2000-01-01 00:00:00' and LastRefillDownload2 < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 214:
                    query = string.Format("UPDATE {0}.problems SET lastmodified = CONVERT_TZ(lastmodified, '{1}', 'UTC') WHERE lastmodified <> '2000-01-01 00:00:00' and lastmodified < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 215:
                    query = string.Format("UPDATE {0}.productchanges SET changetime = CONVERT_TZ(changetime, '{1}', 'UTC') WHERE changetime <> '2000-01-01 00:00:00' and changetime < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 216:
                    query = string.Format("UPDATE {0}.products SET expirationdate = CONVERT_TZ(expirationdate, '{1}', 'UTC') WHERE expirationdate <> '2000-01-01 00:00:00' and expirationdate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 217:
                    query = string.Format("UPDATE {0}.referringdoctors SET deleteddate = CONVERT_TZ(deleteddate, '{1}', 'UTC') WHERE deleteddate <> '2000-01-01 00:00:00' and deleteddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 218:
                    query = string.Format("UPDATE {0}.releasehistory SET ReleaseDate = CONVERT_TZ(ReleaseDate, '{1}', 'UTC') WHERE ReleaseDate <> '2000-01-01 00:00:00' and ReleaseDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 219:
                    query = string.Format("UPDATE {0}.rxorderxmlrequests SET CreateDate = CONVERT_TZ(CreateDate, '{1}', 'UTC') WHERE CreateDate <> '2000-01-01 00:00:00' and CreateDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 220:
                    query = string.Format("UPDATE {0}.schedule SET ModifiedDate = CONVERT_TZ(ModifiedDate, '{1}', 'UTC') WHERE ModifiedDate <> '2000-01-01 00:00:00' and ModifiedDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 221:
                    query = string.Format("UPDATE {0}.scheduleblock SET ModifiedDate = CONVERT_TZ(ModifiedDate, '{1}', 'UTC') WHERE ModifiedDate <> '2000-01-01 00:00:00' and ModifiedDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 222:
                    query = string.Format("UPDATE {0}.storage SET Timestamp = CONVERT_TZ(Timestamp, '{1}', 'UTC') WHERE Timestamp <> '2000-01-01 00:00:00' and Timestamp < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 223:
                    query = string.Format("UPDATE {0}.tasks SET finished = CONVERT_TZ(finished, '{1}', 'UTC') WHERE finished <> '2000-01-01 00:00:00' and finished < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 224:
                    query = string.Format("UPDATE {0}.tasks SET createddate = CONVERT_TZ(createddate, '{1}', 'UTC') WHERE createddate <> '2000-01-01 00:00:00' and createddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 225:
                    query = string.Format("UPDATE {0}.tasks SET deleteddate = CONVERT_TZ(deleteddate, '{1}', 'UTC') WHERE deleteddate <> '2000-01-01 00:00:00' and deleteddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 226:
                    query = string.Format("UPDATE {0}.unearnedincome SET createddate = CONVERT_TZ(createddate, '{1}', 'UTC') WHERE createddate <> '2000-01-01 00:00:00' and createddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 227:
                    query = string.Format("UPDATE {0}.unearnedincome SET updatedate = CONVERT_TZ(updatedate, '{1}', 'UTC') WHERE updatedate <> '2000-01-01 00:00:00' and updatedate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 228:
                    query = string.Format("UPDATE {0}.usercommissions SET CreateDateTime = CONVERT_TZ(CreateDateTime, '{1}', 'UTC') WHERE CreateDateTime <> '2000-01-01 00:00:00' and CreateDateTime < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 229:
                    query = string.Format("UPDATE {0}.usernotes SET deleteddate = CONVERT_TZ(deleteddate, '{1}', 'UTC') WHERE deleteddate <> '2000-01-01 00:00:00' and deleteddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 230:
                    query = string.Format("UPDATE {0}.waitlist SET StartTime = CONVERT_TZ(StartTime, '{1}', 'UTC') WHERE StartTime <> '2000-01-01 00:00:00' and StartTime < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 231:
                    query = string.Format("UPDATE {0}.waitlist SET ArchivedDate = CONVERT_TZ(ArchivedDate, '{1}', 'UTC') WHERE ArchivedDate <> '2000-01-01 00:00:00' and ArchivedDate < ?dtDate", strDatabase, strTimeZone);
                    break;
                case 232:
                    query = string.Format("UPDATE {0}.clinicallasertreatmentareas SET deleteddate = CONVERT_TZ(deleteddate, '{1}', 'UTC') WHERE deleteddate <> '2000-01-01 00:00:00' and deleteddate < ?dtDate", strDatabase, strTimeZone);
                    break;
                // Any number without a case, including 0 and negative values, leaves the query
                // empty and the method returns without writing anything.
                default:
                    query = "";
                    break;
            }
            // An empty query means keyField matched no case. Returning here means no statement
            // reaches the database and no error is raised.
            if (string.IsNullOrEmpty(query))
            {
                return;
            }
            // Only the cutoff is bound, because the database name and zone are already part of the
            // text. The WHERE uses strict <, so a value exactly equal to dtDate is not converted.
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?dtDate", dtDate }
            };
            // The UPDATE runs against the named practice database through Client's current
            // connection. Client does not have to be switched to that practice first.
            Client.Execute(query, parameters);
        }
        /// <summary>
        /// Counts every practice in the group, enabled or not.
        /// </summary>
        public int GetCountByGroupId(int nGroupId)
        {
            // The group id is bound, and Disabled is not checked, so disabled members count too.
            string query = "SELECT Count(*) FROM {PracticesPrefix}Practices WHERE GroupId=?GroupId";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?GroupId", nGroupId}
            };
            return Client.GetValue<int>(query, parameters);
        }
        /// <summary>
        /// Lists the practices in a group. Sort column 2 orders by membership user name; any other
        /// index orders by name.
        /// </summary>
        public DataSet GetGroupDataTable(int nGroupId, int nSortColumnIndex = 0, bool orderAscending = true)
        {
            // strWhere stays empty, so the {1} slot in the format string adds nothing to the
            // query.
            string strWhere = "";           
            string strOrderBy = "Name";
            // Index 0, index 1 and any value other than 2 all order by Name. Only index 2 switches
            // to MembershipUserName.
            switch (nSortColumnIndex)
            {
                case 1:
                    strOrderBy = "Name";
                    break;
                case 2:
                    strOrderBy = "MembershipUserName";
                    break;
            }
            if (!orderAscending)
            {
                strOrderBy += " DESC";
            }
            // The doubled braces survive string.Format as a single {PracticesPrefix} token. The
            // group id is an int and the sort column comes from the fixed choices above, so no
            // caller text reaches the SQL. For group 5 sorted descending by column 2, the query
            // ends "WHERE GroupId = 5 ... ORDER BY MembershipUserName DESC".
            string strSql = String.Format(@"SELECT PracticeId, Name, MembershipUserName 
                            FROM {{PracticesPrefix}}Practices 
                            WHERE GroupId = {0} 
                            {1}
                            ORDER BY {2}", nGroupId, strWhere, strOrderBy);
            // The SQL was built by string.Format, so no parameter dictionary is passed.
            return Client.GetDataSet(strSql);
        }
        /// <summary>
        /// No check is made that the group exists. Setting 0 puts the practice outside any group as
        /// far as GetByGroupId is concerned, because that method rejects ids of 0 or less.
        /// </summary>
        public void UpdateGroupId(int nId, int nGroupId)
        {
            string query = @"UPDATE {PracticesPrefix}Practices SET
                            GroupId = ?GroupId
                          WHERE PracticeId = ?PracticeId";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?PracticeId", nId },
                { "?GroupId", nGroupId }
            };
            Client.Execute(query, parameters);
        }
        public DataTable GetForSelectList()
        {
            // The value and label aliases give each row the two fields a select list uses. Only
            // enabled practices are listed, in no stated order.
            string query = "SELECT PracticeId As value, Name As label FROM {PracticesPrefix}Practices WHERE Disabled = 0";
            return Client.GetDataTable(query);
        }
        /// <summary>
        /// The INNER JOIN returns null for a practice that has no group or whose group row is
        /// missing.
        /// </summary>
        public DataRow GetGroupById(int nPracticeId)
        {
            // Only two columns come from each table: the practice's id and name, and the group's
            // id and name. The result holds one row for a practice with a valid group.
            string query = @"SELECT Practices.PracticeId, Practices.Name As PracticeName, Groups.GroupId, Groups.Name As GroupName
                            FROM {PracticesPrefix}Practices
                            INNER JOIN {PracticesPrefix}Groups ON Practices.GroupId = Groups.GroupId
                            WHERE Practices.PracticeId = ?PracticeId";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?PracticeId", nPracticeId },
            };
            return Client.GetDataRow(query, parameters, null, true);
        }
        /// <summary>
        /// Same as GetGroupById, but the id given is the practices-schema PracticeId, matched to
        /// this schema by membership user name.
        /// </summary>
        public DataRow GetGroupByMPNId(int nPracticeId)
        {
            // All three joins are inner. The practice must exist in both schemas under the same
            // membership user name and must belong to an existing group.
            string query = @"SELECT Practices.PracticeId, Practices.Name As PracticeName, Groups.GroupId, Groups.Name As GroupName
                            FROM {PracticesPrefix}Practices
                            INNER JOIN {PracticesPrefix}Groups ON Practices.GroupId = Groups.GroupId
                            INNER JOIN practices.practices AS practicesModel ON(practices.MembershipUserName = practicesModel.membershipusername)
                            WHERE practicesModel.PracticeId = ?PracticeId";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?PracticeId", nPracticeId },
            };
            return Client.GetDataRow(query, parameters);
        }
        /// <summary>
        /// This is the method that moves a practice to another cluster, because Update never
        /// changes DBClusterId on an existing row.
        /// </summary>
        public void UpdateDBClusterId(int nId, int nDBClusterIdAction)
        {
            string query = @"UPDATE {PracticesPrefix}Practices SET
                            DBClusterId = ?DBClusterId
                          WHERE PracticeId = ?PracticeId";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?PracticeId", nId },
                { "?DBClusterId", nDBClusterIdAction }
            };
            Client.Execute(query, parameters);
        }
        public DataSet GetToUpdateMPNPlus()
        {
            string query = @"SELECT 
                            Practices.PracticeId, Practices.MembershipUserName, 
                            IFNULL(DBClusters.ConnectionStringParam, '') AS ConnectionStringParamSource, 
                            IFNULL(DBClusters.ReadOnlyConnectionStringParam, '') AS ReadOnlyConnectionStringParamSource 
                        FROM {PracticesPrefix}Practices AS Practices 
                        INNER JOIN {PracticesPrefix}PracticesVersions AS PracticesVersions ON (Practices.PracticeId = PracticesVersions.PracticeId) 
                        INNER JOIN {PracticesPrefix}Programs AS Programs ON (PracticesVersions.ProgramId = Programs.Id) 
                        INNER JOIN {PracticesPrefix}Versions AS Versions ON (PracticesVersions.VersionId = Versions.Id) 
                        LEFT JOIN {PracticesPrefix}DBClusters ON(Practices.DBClusterId = DBClusters.Id) 
                        WHERE YEAR(Practices.NewMyJaltaLioAutoEnabled) <= 2000
                            AND Practices.Disabled = 0 
                            AND Practices.Cloud = 1 
                            AND Programs.Name = ?JaltaLio
                            AND Versions.SortableName >= ?SortableName 
                            AND (SELECT COUNT(u.Id) FROM {PracticesPrefix}UpgradeActions AS u WHERE u.PracticeId = Practices.PracticeId AND u.Id = u.OriginalId AND u.Completed = 0 AND u.Canceled = 0) = 0 
                        GROUP BY Practices.PracticeId 
                        ";
            // The minimum version is a padded sortable name, compared as a string with >=, so
            // "00007.00000.00215.00001" itself qualifies.
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?JaltaLio", "JaltaLio" },
                { "?SortableName", "00007.00000.00215.00001"}
            };
            return Client.GetDataSet(query, parameters, DataAccessObject.DEFAULT_TIMEOUT, null, true);
        }
        /// <summary>
        /// Selects enabled cloud practices with authentication on that need the given step run.
        /// That covers practices with no row for the step, and rows never completed (Completed
        /// before 2001-12-31) whose start is over an hour old, so a run that stalled is retried
        /// after an hour. Practices with a pending upgrade action are skipped.
        /// </summary>
        public DataSet GetToUpdatePNPlusSteps(string step)
        {
            string query = @"
                SELECT
                    Practices.PracticeId,
                    Practices.MembershipUserName,
                    IFNULL(DBClusters.ConnectionStringParam, '') AS ConnectionStringParamSource,
                    IFNULL(DBClusters.ReadOnlyConnectionStringParam, '') AS ReadOnlyConnectionStringParamSource
                FROM {PracticesPrefix}Practices AS Practices
                    LEFT JOIN {PracticesPrefix}PracticesPNPlusSteps ON(Practices.PracticeId = PracticesPNPlusSteps.PracticeId AND PracticesPNPlusSteps.Step = ?step)
                    LEFT JOIN {PracticesPrefix}DBClusters ON(Practices.DBClusterId = DBClusters.Id)
                WHERE Practices.Disabled = 0
                    AND Practices.Cloud = 1
                    AND Practices.AuthenticationEnabled = 1
                    AND (PracticesPNPlusSteps.PracticeId IS NULL
                        OR (PracticesPNPlusSteps.Completed < '2001-12-31' AND PracticesPNPlusSteps.Started < DATE_ADD(NOW(), INTERVAL -1 HOUR)))
                    AND (SELECT COUNT(u.Id) FROM {PracticesPrefix}UpgradeActions AS u WHERE u.PracticeId = Practices.PracticeId AND u.Id = u.OriginalId AND u.Completed = 0 AND u.Canceled = 0) = 0
                ";
            // ?step takes part in the join condition, not in the WHERE. Rows for other steps
            // therefore never match and do not hide a practice that has no row for this step.
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?step", step },
            };
            return Client.GetDataSet(query, parameters, DataAccessObject.DEFAULT_TIMEOUT, null, true);
        }
        /// <summary>
        /// Stamps the logged-in practice as done for GetToUpdateMPNPlus. The database clock is
        /// used, so a year of 2000 or earlier never matches again afterwards.
        /// </summary>
        public void UpdateEnabledNewMyJaltaLio()
        {
            string query = @"UPDATE {PracticesPrefix}Practices SET NewMyJaltaLioAutoEnabled = NOW() WHERE PracticeId = ?PracticeId";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?PracticeId", Client.LoggedPracticeId },
            };
            // The practice is taken from Client.LoggedPracticeId, so Client must be logged into
            // the practice that was just processed before this is called.
            Client.Execute(query, parameters, DataAccessObject.DEFAULT_TIMEOUT, false, null, true);
        }
        public DataSet GetToSyncOnlineBooking()
        {
            // Same selection pattern as GetToUpdateMPNPlus, using OnlineBookingLastSynched as the
            // marker and a minimum version of 7.0.212.1.
            string query = @"SELECT 
                            Practices.PracticeId, Practices.MembershipUserName, 
                            IFNULL(DBClusters.ConnectionStringParam, '') AS ConnectionStringParamSource, 
                            IFNULL(DBClusters.ReadOnlyConnectionStringParam, '') AS ReadOnlyConnectionStringParamSource 
                        FROM {PracticesPrefix}Practices AS Practices 
                        INNER JOIN {PracticesPrefix}PracticesVersions AS PracticesVersions ON (Practices.PracticeId = PracticesVersions.PracticeId) 
                        INNER JOIN {PracticesPrefix}Programs AS Programs ON (PracticesVersions.ProgramId = Programs.Id) 
                        INNER JOIN {PracticesPrefix}Versions AS Versions ON (PracticesVersions.VersionId = Versions.Id) 
                        LEFT JOIN {PracticesPrefix}DBClusters ON(Practices.DBClusterId = DBClusters.Id) 
                        WHERE YEAR(Practices.OnlineBookingLastSynched) <= 2000 
                            AND Practices.Disabled = 0 
                            AND Practices.Cloud = 1 
                            AND Programs.Name = ?JaltaLio
                            AND Versions.SortableName >= ?SortableName 
                            AND (SELECT COUNT(u.Id) FROM {PracticesPrefix}UpgradeActions AS u WHERE u.PracticeId = Practices.PracticeId AND u.Id = u.OriginalId AND u.Completed = 0 AND u.Canceled = 0) = 0 
                        GROUP BY Practices.PracticeId 
                        ";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?JaltaLio", "JaltaLio" },
                { "?SortableName", "00007.00000.00212.00001"}
            };
            return Client.GetDataSet(query, parameters, DataAccessObject.DEFAULT_TIMEOUT, null, true);
        }
        public void UpdateOnlineBookingLastSynchedAsCurrentDate()
        {
            // Writes the database's NOW() to the marker, which moves its year past 2000 and drops
            // the practice from GetToSyncOnlineBooking.
            string query = @"UPDATE {PracticesPrefix}Practices SET OnlineBookingLastSynched = NOW() WHERE PracticeId = ?PracticeId";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?PracticeId", Client.LoggedPracticeId },
            };
            Client.Execute(query, parameters, DataAccessObject.DEFAULT_TIMEOUT, false, null, true);
        }
        /// <summary>
        /// Passing a date in 2000 or earlier puts the practice back into GetToSyncOnlineBooking.
        /// </summary>
        public void UpdateOnlineBookingLastSynched(DateTime dateTime)
        {
            // The given date is written as is, for the logged-in practice.
            string query = @"UPDATE {PracticesPrefix}Practices SET OnlineBookingLastSynched = ?OnlineBookingLastSynched WHERE PracticeId = ?PracticeId";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?OnlineBookingLastSynched", dateTime},
                { "?PracticeId", Client.LoggedPracticeId },
            };
            Client.Execute(query, parameters, DataAccessObject.DEFAULT_TIMEOUT, false, null, true);
        }
        /// <summary>
        /// Same selection as GetToSyncOnlineBooking, for the authentication sync, with a minimum
        /// version of 7.0.215.1.
        /// </summary>
        public DataSet GetToSyncAuthentication()
        {
            string query = @"SELECT 
                            Practices.PracticeId, Practices.MembershipUserName, 
                            IFNULL(DBClusters.ConnectionStringParam, '') AS ConnectionStringParamSource, 
                            IFNULL(DBClusters.ReadOnlyConnectionStringParam, '') AS ReadOnlyConnectionStringParamSource 
                        FROM {PracticesPrefix}Practices AS Practices 
                        INNER JOIN {PracticesPrefix}PracticesVersions AS PracticesVersions ON (Practices.PracticeId = PracticesVersions.PracticeId) 
                        INNER JOIN {PracticesPrefix}Programs AS Programs ON (PracticesVersions.ProgramId = Programs.Id) 
                        INNER JOIN {PracticesPrefix}Versions AS Versions ON (PracticesVersions.VersionId = Versions.Id) 
                        LEFT JOIN {PracticesPrefix}DBClusters ON(Practices.DBClusterId = DBClusters.Id) 
                        WHERE YEAR(Practices.AuthenticationLastSynched) <= 2000 
                            AND Practices.Disabled = 0 
                            AND Practices.Cloud = 1 
                            AND Programs.Name = ?JaltaLio
                            AND Versions.SortableName >= ?SortableName 
                            AND (SELECT COUNT(u.Id) FROM {PracticesPrefix}UpgradeActions AS u WHERE u.PracticeId = Practices.PracticeId AND u.Id = u.OriginalId AND u.Completed = 0 AND u.Canceled = 0) = 0 
                        GROUP BY Practices.PracticeId 
                        ";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?JaltaLio", "JaltaLio" },
                { "?SortableName", "00007.00000.00215.00001"}
            };
            return Client.GetDataSet(query, parameters, DataAccessObject.DEFAULT_TIMEOUT, null, true);
        }
        public void UpdateAuthenticationLastSynchedAsCurrentDate()
        {
            // Same stamp as UpdateOnlineBookingLastSynchedAsCurrentDate, applied to the
            // authentication marker.
            string query = @"UPDATE {PracticesPrefix}Practices SET AuthenticationLastSynched = NOW() WHERE PracticeId = ?PracticeId";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?PracticeId", Client.LoggedPracticeId },
            };
            Client.Execute(query, parameters, DataAccessObject.DEFAULT_TIMEOUT, false, null, true);
        }
        /// <summary>
        /// Passing a date in 2000 or earlier puts the practice back into GetToSyncAuthentication.
        /// </summary>
        public void UpdateAuthenticationLastSynched(DateTime dateTime)
        {
            // The given date is written as is, for the logged-in practice.
            string query = @"UPDATE {PracticesPrefix}Practices SET AuthenticationLastSynched = ?AuthenticationLastSynched WHERE PracticeId = ?PracticeId";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?AuthenticationLastSynched", dateTime},
                { "?PracticeId", Client.LoggedPracticeId },
            };
            Client.Execute(query, parameters, DataAccessObject.DEFAULT_TIMEOUT, false, null, true);
        }
        /// <summary>
        /// Returns the licence key of the logged-in practice, or an empty string when it has no
        /// licence row. A licence whose expiry is before today gets a new key built from the stored
        /// fields and marked expired; an unexpired one returns the stored Key as is.
        /// </summary>
        public string GetLicenceKey()
        {
            string strKey = "";
            // Licences are keyed by the practices-schema id of an enabled practice, not by
            // Client.LoggedPracticeId.
            int nPracticeId = getIdFromPracticesDB();
            string strSql = "SELECT * FROM Practices.Licences WHERE PracticeId = ?id";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?id", nPracticeId }
            };
            // Practices.Licences is read by schema name with SELECT *, so every field needed to
            // rebuild the key is already in the row.
            DataRow dr = Client.GetDataRow(strSql, parameters, null, true);
            if (dr != null)
            {
                DateTime dtExpires = Convert.ToDateTime(dr["Expires"]);
                // Compared with DateTime.Today, the web server's date. A licence that expires
                // today is still current and returns its stored Key.
                if (dtExpires < DateTime.Today)
                {
                    int nType = Convert.ToInt32(dr["Type"]);
                    int nLicenceType = Convert.ToInt32(dr["LicenceType"]);
                    bool bCBLPath = Convert.ToBoolean(dr["CBLPath"]);
                    bool bLabCorp = Convert.ToBoolean(dr["LabCorp"]);
                    bool bDPath = Convert.ToBoolean(dr["DPath"]);
                    int nDaysWithoutInternet = Convert.ToInt32(dr["DaysWithoutInternet"]);
                    // The rebuilt key takes its name from Client.LoggedPracticeName and its id
                    // from the practices-schema id. bExpired is true, so generateLicenceKey sets
                    // the last flag to 1 unless LicenceType is 0. The rebuilt key is returned and
                    // not stored.
                    strKey = generateLicenceKey(Client.LoggedPracticeName, nType, nLicenceType, dtExpires, bCBLPath, bLabCorp, bDPath, nPracticeId, nDaysWithoutInternet, true);
                }
                else
                {
                    // Convert.ToString gives "" for a DBNull Key, so an unexpired licence with no
                    // stored key also returns an empty string.
                    strKey = Convert.ToString(dr["Key"]);
                }
            }
            return strKey;
        }
        public string GetDisplayName()
        {
            // Disabled practices are excluded, and the practice is the logged-in one, matched by
            // membership user name in the practices schema.
            string query = "SELECT DisplayName FROM Practices.Practices WHERE MembershipUserName = ?membershipUserName AND Disabled = 0";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?membershipUserName", Client.LoggedPracticeMembershipUserName }
            };
            return Client.GetValue<string>(query, parameters, null, true);
        }
        /// <summary>
        /// Every column is IFNULL-wrapped, so a row that is found never holds DBNull. No match
        /// returns null.
        /// </summary>
        public DataRow GetNameByMembershipUserName(string strMembershipUserName)
        {
            // No Disabled filter applies here, unlike GetDisplayName, so disabled practices return
            // their names too.
            string query = @"SELECT IFNULL(p.Name, '') AS Name, IFNULL(p.MembershipUserName, '') AS MembershipUserName, IFNULL(p.DisplayName, '') AS DisplayName, IFNULL(p.CloudPracticeId, '') AS CloudPracticeId
                            FROM Practices.Practices AS p
                            WHERE p.MembershipUserName = ?MembershipUserName";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?MembershipUserName", strMembershipUserName },
            };
            return Client.GetDataRow(query, parameters, null, true);
        }
        /// <summary>
        /// Stores or replaces the logged-in practice's logo. A PracticeLogoId of 0 is taken to mean
        /// the practice has no logo row yet, so a new one is inserted.
        /// </summary>
        public void UploadLogo(byte[] logo)
        {
            // The logo is keyed by the practices-schema id of the logged-in practice, not by this
            // schema's PracticeId.
            int nPracticeId = getIdFromPracticesDB();
            string query = "SELECT PracticeLogoId FROM Practices.Practicelogoes WHERE PracticeId = ?id";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?id", nPracticeId }
            };
            // A practice without a logo row gets the lookup's no-match value. When that value is
            // 0, insertLogo runs.
            int nId = Client.GetValue<int>(query, parameters, null, true);
            if (nId == 0)
            {
                insertLogo(nPracticeId, logo);
            }
            else
            {
                updateLogo(nId, logo);
            }
        }
        /// <summary>
        /// Returns null when the practice has no logo row.
        /// </summary>
        public byte[] GetLogo()
        {
            int nPracticeId = getIdFromPracticesDB();
            string query = "SELECT Logo FROM Practices.Practicelogoes WHERE PracticeId = ?practiceId";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?practiceId", nPracticeId }
            };
            DataRow dr = Client.GetDataRow(query, parameters, null, true);
            if (dr != null)
            {
                // The query selects Logo but the row is read as "logo". DataRow falls back to a
                // case-insensitive column match, so this finds the same column. The cast is
                // direct, so the cell must hold bytes.
                return (byte[])dr["logo"];
            }
            return null;
        }
        /// <summary>
        /// Each Is... and Has... wrapper asks hasRole about the logged-in practice's membership
        /// user. The role name string must match the stored role name.
        /// </summary>
        public bool IsCreditCardNowEnabled()
        {
            return hasRole("CreditCardNow", Client.LoggedPracticeMembershipUserName);
        }
        public bool IsCreditCardSecurePayNow()
        {
            return hasRole("CreditCardSecurePayNow", Client.LoggedPracticeMembershipUserName);
        }
        /// <summary>
        /// The role name is spelled "CreditCardSecurePayNowPayezzy" here and in GetRolInformation,
        /// so a rename has to change both places.
        /// </summary>
        public bool IsCreditCardSecurePayNowPayezzy()
        {
            return hasRole("CreditCardSecurePayNowPayezzy", Client.LoggedPracticeMembershipUserName);
        }
        public bool IsCreditCardSecurePayNowPayrix()
        {
            return hasRole("CreditCardSecurePayNowPayrix", Client.LoggedPracticeMembershipUserName);
        }
        public bool IsMyJaltaLioEnabled()
        {
            return hasRole("MyJaltaLio", Client.LoggedPracticeMembershipUserName);
        }
        public bool IsMyAppointmentNowEnabled()
        {
            return hasRole("MyAppointmentNOW", Client.LoggedPracticeMembershipUserName);
        }
        public bool IsSmsEnabled()
        {
            return hasRole("SmsService", Client.LoggedPracticeMembershipUserName);
        }
        public bool IsTelehealthEnabled()
        {
            return hasRole("Telehealth", Client.LoggedPracticeMembershipUserName);
        }
        public bool IsCoverWellEnabled()
        {
            return hasRole("CoverWell", Client.LoggedPracticeMembershipUserName);
        }
        /// <summary>
        /// Returns the help URL of the practice's current version along with the practice's own
        /// UpdateDate, which replaces the NOW() placeholder column. It returns null when the
        /// practice has no version id.
        /// </summary>
        public DataRow GetUpdateDate()
        {
            DataRow dr = getByMembershipUserName(Client.LoggedPracticeMembershipUserName);
            // getByMembershipUserName only matches enabled practices, so dr is null for a disabled
            // or unknown practice.
            int nVersionId = dr != null ? Convert.ToInt32(dr["VersionId"]) : 0;
            // A version id of 0 covers an unknown or disabled practice. For those, null is
            // returned and no version query runs.
            if (nVersionId > 0)
            {
                // Now() is selected only to create an UpdateDate column, which is then overwritten
                // with the practice's own value. UpdateHelpUrl is the column taken from the
                // version.
                string query = "SELECT Now() As UpdateDate, UpdateHelpUrl FROM Practices.Versions WHERE Id = ?id";
                Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?id", nVersionId }
            };
                DataRow drVersion = Client.GetDataRow(query, parameters, null, true);
                // A DBNull UpdateDate on the practice is stored as null.
                drVersion["UpdateDate"] = (dr["UpdateDate"] != DBNull.Value) ? Convert.ToDateTime(dr["UpdateDate"]) : (DateTime?)null;
                // The row returned carries the version's help URL and the practice's UpdateDate,
                // or null when the practice has none.
                return drVersion;
            }
            return null;
        }
        public bool IsMembershipsEnabled()
        {
            return hasRole("Memberships", Client.LoggedPracticeMembershipUserName);
        }

        /// <summary>
        /// Builds the patient feedback URL by putting the practice's third-party id in place of the
        /// &lt;PracticeID&gt; token of the PatientFeedbackUrl app setting. Returns an empty string
        /// when the practice has no id.
        /// </summary>
        public string GetPatientFeedbackInfo()
        {
            // Retrieve PatientFeedback ID using membership user name as a searching criteria
            string query = "SELECT PatientFeedbackThirdPartyId FROM PatientFeedback.Practices WHERE MembershipUserName = ?membershipUserName";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?membershipUserName", Client.LoggedPracticeMembershipUserName }
            };
            // The id is read as a string from the PatientFeedback schema for the logged-in
            // practice's membership user name.
            string patientFeedbackId = Client.GetValue<string>(query, parameters, null, true);

            if (!string.IsNullOrEmpty(patientFeedbackId))
                return ConfigurationManager.AppSettings["PatientFeedbackUrl"].Replace("<PracticeID>", patientFeedbackId);
            else
                return "";
        }

        /// <summary>
        /// Role and integration flags of the logged-in practice.
        /// </summary>
        public DataTable GetRolInformation()
        {
            // Wraps the logged-in user name in a one-element array for the IN list of the
            // overload.
            string[] strPracticesMembershipUserNames = { Client.LoggedPracticeMembershipUserName };

            return GetRolInformation(strPracticesMembershipUserNames);
        }
        /// <summary>
        /// Returns one row per membership user name with its service flags. Each Is...Enabled
        /// column counts the matching role rows, so it is 0 when the role is absent and can exceed
        /// 1 if the role is linked more than once.
        /// </summary>
        public DataTable GetRolInformation(string[] strPracticesMembershipUserNames)
        {
            // Rows start from the practices-schema table and LEFT JOIN the membership roles, so
            // each role a practice holds adds one joined row. SUM(IF(...)) then counts those rows
            // per practice after GROUP BY. For example, a practice holding Booker and SmsService
            // gets 1 in IsBookerEnabled and IsSmsEnabled and 0 in every other role column.
            // IsCloudEnabled and MaximumUsers read 0 for a disabled practice.
            string query = @"
                        SELECT
                          Practices.MembershipUserName AS PracticeMembershipUserName,
                          IF(Practices.Disabled = 0, Practices.Cloud, 0) AS IsCloudEnabled,
                          IF(Practices.Disabled = 0, Practices.MaximumUsers, 0) AS MaximumUsers,
                          IFNULL(SUM(IF(IFNULL(Roles.Name, '') = 'Booker'                , 1, 0)), 0) AS IsBookerEnabled,
                          IFNULL(SUM(IF(IFNULL(Roles.Name, '') = 'CareCredit'            , 1, 0)), 0) AS IsCareCreditEnabled,
                          IFNULL(SUM(IF(IFNULL(Roles.Name, '') = 'CPLLab'                , 1, 0)), 0) AS IsLabsCplEnabled,
                          IFNULL(SUM(IF(IFNULL(Roles.Name, '') = 'LabTechLab'            , 1, 0)), 0) AS IsLabsLabTechEnabled,
                          IFNULL(SUM(IF(IFNULL(Roles.Name, '') = 'BioRefLab'            , 1, 0)), 0) AS IsLabsBioRefEnabled,
                          IFNULL(SUM(IF(IFNULL(Roles.Name, '') = 'Memberships'           , 1, 0)), 0) AS IsMembershipsEnabled,
                          IFNULL(SUM(IF(IFNULL(Roles.Name, '') = 'MyAppointmentNOW'      , 1, 0)), 0) AS IsMyAppointmentNowEnabled,
                          IFNULL(SUM(IF(IFNULL(Roles.Name, '') = 'MyJaltaLio'          , 1, 0)), 0) AS IsMyJaltaLioEnabled,
                          IFNULL(SUM(IF(IFNULL(Roles.Name, '') = 'NewLookNow'            , 1, 0)), 0) AS IsNewLookNowEnabled,
                          IFNULL(SUM(IF(IFNULL(Roles.Name, '') = 'Prescribers'           , 1, 0)), 0) AS IsPrescribersEnabled,
                          IFNULL(SUM(IF(IFNULL(Roles.Name, '') = 'PrescribersBasic'      , 1, 0)), 0) AS IsPrescribersBasicEnabled,
                          IFNULL(SUM(IF(IFNULL(Roles.Name, '') = 'PrescribersAdvanced'   , 1, 0)), 0) AS IsPrescribersAdvancedEnabled,
                          IFNULL(SUM(IF(IFNULL(Roles.Name, '') = 'SmsService'            , 1, 0)), 0) AS IsSmsEnabled,
                          IFNULL(SUM(IF(IFNULL(Roles.Name, '') = 'CreditCardNow'         , 1, 0)), 0) AS IsCreditCardNowEnabled,
                          IFNULL(SUM(IF(IFNULL(Roles.Name, '') = 'CreditCardNowClover'         , 1, 0)), 0) AS IsCreditCardNowCloverEnabled,
                          IFNULL(SUM(IF(IFNULL(Roles.Name, '') = 'CreditCardNowPayrix'         , 1, 0)), 0) AS IsCreditCardNowPayrixEnabled,
                          IFNULL(SUM(IF(IFNULL(Roles.Name, '') = 'CreditCardSecurePayNow', 1, 0)), 0) AS IsCreditCardSecurePayNowEnabled,
                          IFNULL(SUM(IF(IFNULL(Roles.Name, '') = 'CreditCardSecurePayNowPayezzy', 1, 0)), 0) AS IsCreditCardSecurePayNowPayezzyEnabled,
                          IFNULL(SUM(IF(IFNULL(Roles.Name, '') = 'CreditCardSecurePayNowPayrix', 1, 0)), 0) AS IsCreditCardSecurePayNowPayrixEnabled,
                          IFNULL(SUM(IF(IFNULL(Roles.Name, '') = 'LabCorpLab'            , 1, 0)), 0) AS IsLabCorpLabEnabled,
                          IFNULL(SUM(IF(IFNULL(Roles.Name, '') = 'PatientFeedback'       , 1, 0)), 0) AS IsPatientFeedbackEnabled,
                          IFNULL(SUM(IF(IFNULL(Roles.Name, '') = 'Ramp'                  , 1, 0)), 0) AS IsRAMPEnabled,
                          IFNULL(SUM(IF(IFNULL(Roles.Name, '') = 'Aspire'                , 1, 0)), 0) AS IsAspireEnabled,
                          IFNULL(SUM(IF(IFNULL(Roles.Name, '') = 'CoverWell'             , 1, 0)), 0) AS IsCoverWellEnabled,
                          IFNULL(SUM(IF(IFNULL(Roles.Name, '') = 'HL7Service'            , 1, 0)), 0) AS IsHL7Enabled,
                          IFNULL(SUM(IF(IFNULL(Roles.Name, '') = 'Telehealth'            , 1, 0)), 0) AS IsTelehealthEnabled,
                          IFNULL(SUM(IF(IFNULL(Roles.Name, '') = 'LoginAnnouncementScreen'            , 1, 0)), 0) AS IsLoginAnnouncementScreenEnabled,

                          IF(IFNULL(SUM(IF(IFNULL(Roles.Name, '') = 'HL7Service', 1, 0)), 0) = 1 AND IFNULL(HL7PracticeThirdPartyCompass.Enabled   , 0) = 1, 1, 0) AS IsCompassEnabled,
                          IF(IFNULL(SUM(IF(IFNULL(Roles.Name, '') = 'HL7Service', 1, 0)), 0) = 1 AND IFNULL(HL7PracticeThirdPartyPelraTo.Enabled    , 0) = 1, 1, 0) AS IsPelraToEnabled,
                          IF(IFNULL(SUM(IF(IFNULL(Roles.Name, '') = 'HL7Service', 1, 0)), 0) = 1 AND IFNULL(HL7PracticeThirdPartyDravaRen.Enabled, 0) = 1, 1, 0) AS IsDravaRenEnabled,
                          IFNULL(HL7PracticePelraTo.ThirdPartyAppId, '') AS ThirdPartyPelraToId,

                          IF(IFNULL(CherryApiKeys.ApiKey, '') != '', 1, 0) AS IsConnectedToCherry,
                          IF(IFNULL(WalnutProvidersJaltaLioPractices.Id, 0) > 0, 1, 0) AS IsConnectedToWalnut,
                          JaltaLioPractices.AuthenticationEnabled AS PNPlusEnabled,
                          IFNULL(MyJaltaLioAutoSync.Enabled, 0) AS IsMyJaltaLioAutoSyncEnabled,
                          IFNULL(JaltaLioPractices.AuthenticationEnabled, 0) AS IsPNPlusUpgraded

                        FROM Practices.Practices AS Practices
                        LEFT JOIN membership.my_aspnet_users AS Users ON(Users.Name = Practices.MembershipUserName)
                        LEFT JOIN membership.my_aspnet_usersinroles AS UsersRoles ON(UsersRoles.UserId = Users.Id)
                        LEFT JOIN membership.my_aspnet_roles AS Roles ON(Roles.Id = UsersRoles.RoleId)

                        LEFT JOIN hl7.Practices AS HL7Practices ON(HL7Practices.MembershipUserName = Practices.MembershipUserName)
                        LEFT JOIN hl7.Practices AS HL7PracticeCompass ON(HL7PracticeCompass.Name = 'JaltaLio_Compass')
                        LEFT JOIN hl7.Practices AS HL7PracticePelraTo ON(HL7PracticePelraTo.Name = 'JaltaLio_PelraTo')
                        LEFT JOIN hl7.Practices AS HL7PracticeDravaRen ON(HL7PracticeDravaRen.Name = 'JaltaLio_MML')
                        LEFT JOIN hl7.PracticeThirdParties AS HL7PracticeThirdPartyCompass ON(HL7PracticeThirdPartyCompass.PracticeId = HL7Practices.Id AND HL7PracticeThirdPartyCompass.ThirdPartyPracticeId = HL7PracticeCompass.Id)
                        LEFT JOIN hl7.PracticeThirdParties AS HL7PracticeThirdPartyPelraTo ON(HL7PracticeThirdPartyPelraTo.PracticeId = HL7Practices.Id AND HL7PracticeThirdPartyPelraTo.ThirdPartyPracticeId = HL7PracticePelraTo.Id)
                        LEFT JOIN hl7.PracticeThirdParties AS HL7PracticeThirdPartyDravaRen ON(HL7PracticeThirdPartyDravaRen.PracticeId = HL7Practices.Id AND HL7PracticeThirdPartyDravaRen.ThirdPartyPracticeId = HL7PracticeDravaRen.Id)

                        LEFT JOIN {PracticesPrefix}Practices AS JaltaLioPractices ON(JaltaLioPractices.MembershipUserName = Practices.MembershipUserName)

                        LEFT JOIN {PracticesPrefix}CherryJaltaLioPractices AS CherryJaltaLioPractices ON(CherryJaltaLioPractices.PracticeId = JaltaLioPractices.PracticeId AND IFNULL(CherryJaltaLioPractices.Deleted, 0) = 0)
                        LEFT JOIN {PracticesPrefix}CherryApiKeys AS CherryApiKeys ON(CherryApiKeys.Id = CherryJaltaLioPractices.CherryApiKeyId)

                        LEFT JOIN Walnut.ProvidersJaltaLioPractices AS WalnutProvidersJaltaLioPractices ON(WalnutProvidersJaltaLioPractices.JaltaLioPracticeId = JaltaLioPractices.PracticeId AND WalnutProvidersJaltaLioPractices.Deleted = 0)

                        LEFT JOIN {PracticesPrefix}MyJaltaLioAutoSync AS MyJaltaLioAutoSync ON(MyJaltaLioAutoSync.PracticeId = JaltaLioPractices.PracticeId)
                        WHERE
                          Practices.MembershipUserName IN(??PracticesMembershipUserNames)
                        GROUP BY
                          Practices.MembershipUserName";

            // The array is passed under the "??" name for the IN list; an empty array matches no
            // practice.
            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                { "??PracticesMembershipUserNames", strPracticesMembershipUserNames }
            };

            // The Compass, PelraTo and DravaRen flags need the HL7Service count to be exactly 1
            // and the matching PracticeThirdParties row to be enabled. IsPNPlusUpgraded is the
            // same AuthenticationEnabled value as PNPlusEnabled, with 0 instead of NULL when this
            // schema has no row.
            return Client.GetDataTable(query, parameters, null, true);
        }

        /// <summary>
        /// Combines the role flags of the logged-in practice with the Walnut maximum limit amount
        /// into one DataSet, with the tables "RolInformation" and "Settings".
        /// </summary>
        public DataSet GetSettings()
        {
            // The role row is for the logged-in practice only.
            DataTable dt = GetRolInformation();

            // The Walnut settings are indexed by the column name "MaximumLimitAmount" and
            // converted to double. The anonymous object then becomes the row added under
            // "Settings".
            var data = new
            {
                MaximumLimitAmount = Convert.ToDouble(Client.Walnut.GetSettings()["MaximumLimitAmount"]),
            };

            DataSet ds = new DataSet();
            ds.AddDataTables(dt, "RolInformation");
            ds.AddDataTables(data.ToDataRow(), "Settings");
            // The DataSet holds exactly two tables, named "RolInformation" and "Settings", so
            // callers can read them by name.
            return ds;
        }

        /// <summary>
        /// False when the practice is disabled or unknown.
        /// </summary>
        public bool IsMyAppointmentNowPatientCreationEnabled()
        {
            DataRow dr = getByMembershipUserName(Client.LoggedPracticeMembershipUserName);
            if (dr != null)
            {
                // NewPatientCreation is read from the practices-schema row that
                // getByMembershipUserName returns.
                return Convert.ToBoolean(dr["NewPatientCreation"]);
            }

            return false;
        }

        /// <summary>
        /// Returns the practices-schema id of the logged-in practice if it is enabled. Licence and
        /// logo lookups are keyed by this id.
        /// </summary>
        public int getIdFromPracticesDB()
        {
            // With the Disabled = 0 filter, a disabled practice gets no id. Its licence and logo
            // lookups then run with that no-match result.
            string query = @"SELECT PracticeId
                            FROM Practices.Practices
                            WHERE Disabled = 0 AND
                                  MembershipUserName = ?membershipUserName";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?membershipUserName", Client.LoggedPracticeMembershipUserName }
            };
            return Client.GetValue<int>(query, parameters, null, true);
        }
        /// <summary>
        /// Builds the tab-separated licence text and encrypts it with TripleDES. The field order,
        /// the fixed "0", "0" and "none" fields, the MM/dd/yyyy date format and the trailing tab
        /// are part of the format the key is read with, so they must not change. The last flag is 1
        /// only when bExpired is true and LicenseType is not 0.
        /// </summary>
        private string generateLicenceKey(string Name, int Type, int LicenseType, DateTime Expires, bool CBLPath, bool LabCorp, bool DPath, int PracticeId, int DaysWithoutInternet, bool bExpired)
        {
            // Example of the text before encryption, with each tab shown as |, for Type 2,
            // PracticeId 15, only LabCorp on, 30 days, LicenseType 1 and expired:
            // 1|name|expiry|2|0|0|15|none|0|1|0|30|1|1|. The name is written as given, so a tab
            // inside it would shift every later field.
            string Key = "";
            Key = "1\t";
            Key += Name + "\t";
            // In a custom .NET format the "/" stands for the current culture's date separator, so
            // under a culture whose separator is not "/" that character appears in its place.
            Key += Expires.ToString("MM/dd/yyyy");
            Key += "\t";
            Key += Type.ToString();
            Key += "\t";
            Key += "0\t";
            Key += "0\t";
            Key += PracticeId.ToString();
            Key += "\t";
            Key += "none";
            Key += "\t";
            Key += Convert.ToString(CBLPath == true ? 1 : 0);
            Key += "\t";
            Key += Convert.ToString(LabCorp == true ? 1 : 0);
            Key += "\t";
            Key += Convert.ToString(DPath == true ? 1 : 0);
            Key += "\t";
            Key += DaysWithoutInternet.ToString();
            Key += "\t";
            Key += LicenseType.ToString();
            Key += "\t";
            Key += Convert.ToString(bExpired == true && LicenseType != 0 ? 1 : 0);
            Key += "\t";

            // The whole tab-separated text is encrypted at once with the TripleDES type of the
            // project's Crypto class. Whatever reads the key must decrypt it with the same type.
            Crypto cr = new Crypto(Crypto.CryptoTypes.encTypeTripleDES);
            return cr.Encrypt(Key);
        }
        private void insertLogo(int nPracticeId, byte[] logo)
        {
            // The insert is keyed by the practices-schema id, the same id GetLogo reads by.
            string query = "INSERT INTO Practices.Practicelogoes (PracticeId, Logo) values (?practiceId, ?logo)";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
                {
                    { "?practiceId", nPracticeId },
                    { "?logo", logo }
                };
            Client.Execute(query, parameters, DataAccessObject.DEFAULT_TIMEOUT, false, null, true);
        }
        private void updateLogo(int nId, byte[] logo)
        {
            // The row is found by its PracticeLogoId, which UploadLogo read just before, so only
            // that logo row is replaced.
            string query = "UPDATE Practices.Practicelogoes SET Logo = ?logo WHERE PracticeLogoId = ?id";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
                {
                    { "?logo", logo },
                    { "?id", nId },
                };
            Client.Execute(query, parameters, DataAccessObject.DEFAULT_TIMEOUT, false, null, true);
        }
        /// <summary>
        /// True when the membership user holds the named role, by exact name match; an unknown user
        /// or role gives false.
        /// </summary>
        public bool hasRole(string strRoleName, string strMembershipUserName)
        {
            // Count(*) over the three inner joins counts links, so a user linked to the role twice
            // gives 2, which still reads as true.
            string query = @"SELECT Count(*)
                            FROM Membership.My_AspNet_Users Users
                            INNER JOIN Membership.My_AspNet_UsersInRoles UsersInRoles ON Users.Id = UsersInRoles.UserId
                            INNER JOIN Membership.My_AspNet_Roles Roles ON UsersInRoles.RoleId = Roles.Id
                            WHERE Users.Name = ?membershipUserName AND Roles.Name = ?roleName";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?membershipUserName", strMembershipUserName},
                { "?roleName", strRoleName}
            };
            return (Client.GetValue<int>(query, parameters, null, true) > 0);
        }
        private DataRow getByMembershipUserName(string strMembershipUserName)
        {
            // SELECT * returns every column of the practices-schema row. GetUpdateDate reads
            // VersionId and UpdateDate from it, and IsMyAppointmentNowPatientCreationEnabled reads
            // NewPatientCreation.
            string query = @"SELECT *
                            FROM Practices.Practices
                            WHERE Disabled = 0 AND
                                  MembershipUserName = ?membershipUserName";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?membershipUserName", strMembershipUserName }
            };
            return Client.GetDataRow(query, parameters, null, true);
        }

        /// <summary>
        /// Turns a role on or off for the logged-in practice and creates the role first if it does
        /// not exist. The existing link is always deleted before the insert, so enabling twice
        /// never leaves duplicate rows, and disabling only deletes.
        /// </summary>
        public void insertRole(bool bEnabled, string strRoleName)
        {
            // Works only for the logged-in practice's membership user. The user id is looked up by
            // exact name in the membership users table.
            int nMembershipUserId = getMembershipUserIdByMembershipUserName(Client.LoggedPracticeMembershipUserName);
            int nRoleId = getMembershipRoleIdByRoleName(strRoleName);
            if (nRoleId <= 0)
            {
                // A role that does not exist yet is created, and nRoleId becomes whatever
                // Client.Execute returns for that INSERT.
                nRoleId = insertMembershipRoles(strRoleName);
            }
            // Deleting first makes the call repeatable: enabling twice leaves one link, and
            // disabling a role that was never linked deletes nothing.
            deleteMembershipUsersInRoles(nMembershipUserId, nRoleId);
            if (bEnabled)
            {
                insertMembershipUsersInRoles(nMembershipUserId, nRoleId);
            }
        }
        private int insertMembershipRoles(string strRoleName)
        {
            // The role is attached to the application named 'membership'.
            string query = @"INSERT INTO Membership.My_AspNet_Roles (applicationId, name) VALUES ((SELECT id FROM membership.my_aspnet_applications WHERE name = 'membership'), ?RoleName)";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?RoleName", strRoleName}
            };
            return Client.Execute(query, parameters, DataAccessObject.DEFAULT_TIMEOUT, false, null, true);
        }
        private int insertMembershipUsersInRoles(int nMembershipUserId, int nRoleId)
        {
            // Adds one link row. insertRole always deletes first, so it does not add a second link
            // for the same user and role.
            string query = @"INSERT INTO Membership.My_AspNet_UsersInRoles (userId, roleId) VALUES (?UserId, ?RoleId)";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?UserId", nMembershipUserId},
                { "?RoleId", nRoleId}
            };
            return Client.Execute(query, parameters, DataAccessObject.DEFAULT_TIMEOUT, false, null, true);
        }
        private void deleteMembershipUsersInRoles(int nMembershipUserId, int nRoleId)
        {
            // Removes every link between this user and role, however many there are.
            string query = @"DELETE FROM Membership.My_AspNet_UsersInRoles WHERE userId = ?UserId AND roleId = ?RoleId";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?UserId", nMembershipUserId},
                { "?RoleId", nRoleId}
            };
            Client.Execute(query, parameters, DataAccessObject.DEFAULT_TIMEOUT, false, null, true);
        }
        private int getMembershipUserIdByMembershipUserName(string strMembershipUserName)
        {
            // Matches the membership user's Name column exactly as given.
            string query = @"SELECT Id FROM Membership.My_AspNet_Users WHERE Name = ?membershipUserName";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?membershipUserName", strMembershipUserName }
            };
            return Client.GetValue<int>(query, parameters, null, true);
        }
        private int getMembershipRoleIdByRoleName(string strRoleName)
        {
            // Looks up the role by name alone, not by application.
            string query = @"SELECT Id FROM Membership.My_AspNet_Roles WHERE name = ?RoleName";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?RoleName", strRoleName }
            };
            return Client.GetValue<int>(query, parameters, null, true);
        }

        /// <summary>
        /// Role checks for the three prescriber levels, each using its own role name.
        /// </summary>
        public bool HasPrescribersRole()
        {
            return hasRole("Prescribers", Client.LoggedPracticeMembershipUserName);
        }

        public bool HasPrescribersBasicRole()
        {
            return hasRole("PrescribersBasic", Client.LoggedPracticeMembershipUserName);
        }

        public bool HasPrescribersAdvancedRole()
        {
            return hasRole("PrescribersAdvanced", Client.LoggedPracticeMembershipUserName);
        }

        /// <summary>
        /// Asks the booking service interface for the practice code of the logged-in practice's
        /// membership user name.
        /// </summary>
        public string GetOnlineBookingCode()
        {
            return Client.BookingServiceInterface.GetPracticeCodeRequest(Client.LoggedPracticeMembershipUserName);
        }

        /// <summary>
        /// The role checked here is CreditCardNowPayrix, a different role from
        /// CreditCardSecurePayNowPayrix.
        /// </summary>
        public bool HasCreditCardNowPayrixRole()
        {
            return hasRole("CreditCardNowPayrix", Client.LoggedPracticeMembershipUserName);
        }

        public bool HasCreditCardSecurePayNowRole()
        {
            return hasRole("CreditCardSecurePayNow", Client.LoggedPracticeMembershipUserName);
        }

        public bool HasCreditCardSecurePayNowPayrixRole()
        {
            return hasRole("CreditCardSecurePayNowPayrix", Client.LoggedPracticeMembershipUserName);
        }

        public bool HasMembershipsRole()
        {
            return hasRole("Memberships", Client.LoggedPracticeMembershipUserName);
        }

        public bool GetUserCanRemoveCoverWellFromInvoice()
        {
            // Read by this schema's PracticeId of the logged-in practice. Update writes this
            // column through both insert and update.
            string query = "SELECT UserCanRemoveCoverWellFromInvoice FROM {PracticesPrefix}Practices WHERE PracticeId = ?id";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?id", Client.LoggedPracticeId }
            };
            return Client.GetValue<bool>(query, parameters);
        }

        /// <summary>
        /// Turns MyJaltaLio autosync on or off for a practice, recording who changed it and when
        /// (database clock). It updates the existing row or inserts the first one.
        /// </summary>
        public void AddOrUpdateMyJaltaLioAutoSync(string strMembershipUserName, bool bMyJaltaLioAutoSyncEnable, string userName)
        {
            // The practice id is this schema's id. An unknown user name passes
            // GetIdByMembershipUserName's not-found value into both the existence check and the
            // write.
            int nPracticeId = GetIdByMembershipUserName(strMembershipUserName);
            // The choice between UPDATE and INSERT depends only on whether an autosync row already
            // exists for the practice.
            bool bExists = ExistMyJaltaLioAutoSyncByPracticeId(nPracticeId);
            string query = "";
            if (bExists)
            {
                query = @"UPDATE {PracticesPrefix}MyJaltaLioAutoSync SET Enabled = ?Enabled, LastUpdated = NOW(), LastUpdatedUserName = ?LastUpdatedUserName WHERE PracticeId = ?PracticeId";
            }
            else
            {
                query = @"INSERT INTO {PracticesPrefix}MyJaltaLioAutoSync (PracticeId, Enabled, LastUpdated, LastUpdatedUserName) VALUES (?PracticeId, ?Enabled, NOW(), ?LastUpdatedUserName)";
            }
            Dictionary<string, object> parameters = new Dictionary<string, object> {
                    { "?PracticeId", nPracticeId },
                    { "?Enabled", bMyJaltaLioAutoSyncEnable },
                    { "?LastUpdatedUserName", userName }
            };
            // Both statements bind the same three parameters, so one dictionary serves either
            // branch.
            Client.Execute(query, parameters, DataAccessObject.DEFAULT_TIMEOUT, false, null, true);
        }

        public bool ExistMyJaltaLioAutoSyncByPracticeId(int nPracticeId)
        {
            // Only whether a row exists matters here. The Enabled value is not read.
            string query = @"SELECT PracticeId FROM {PracticesPrefix}MyJaltaLioAutoSync WHERE PracticeId = ?PracticeId";
            Dictionary<string, object> parameters = new Dictionary<string, object> {
                    { "?PracticeId", nPracticeId }
                };
            DataRow dr = Client.GetDataRow(query, parameters);
            if (dr != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// False when the practice is unknown or has no autosync row.
        /// </summary>
        public bool IsMyJaltaLioAutoSyncEnabled(string strMembershipUserName)
        {
            // The LEFT JOIN keeps the practice when it has no autosync row, and IFNULL turns that
            // case into 0.
            string query = @"SELECT IFNULL(MyJaltaLioAutosync.Enabled, 0) AS MyJaltaLioAutosyncEnabled
                        FROM {PracticesPrefix}Practices AS Practices
                        LEFT JOIN {PracticesPrefix}MyJaltaLioAutosync AS MyJaltaLioAutosync ON(Practices.PracticeId = MyJaltaLioAutosync.PracticeId)
                        WHERE Practices.MembershipUserName = ?MembershipUserName";
            Dictionary<string, object> parameters = new Dictionary<string, object> {
                    { "?MembershipUserName", strMembershipUserName }
                };
            DataRow dr = Client.GetDataRow(query, parameters);
            return (dr != null && Convert.ToBoolean(dr["MyJaltaLioAutosyncEnabled"]));
        }

        /// <summary>
        /// Reads AuthenticationEnabled of the logged-in practice; GetRolInformation reports the
        /// same column as PNPlusEnabled.
        /// </summary>
        public bool IsPNPlusEnabled()
        {
            // This is the same column GetToUpdatePNPlusSteps filters on, and the same column
            // Update writes from bAuthenticationEnabled.
            string query = "SELECT AuthenticationEnabled FROM {PracticesPrefix}Practices WHERE PracticeId = ?id";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?id", Client.LoggedPracticeId }
            };
            return Client.GetValue<bool>(query, parameters, null, true);
        }
    }
}
