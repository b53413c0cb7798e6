/*
 * Reads version records from the practices database: it converts between version ids, names and
 * sortable names, and lists the version names used by active cloud practices. Each method builds
 * one SQL string, with the {PracticesPrefix} token left in the table names, and passes it with its
 * parameters to the inherited Client. Client returns either a DataSet or a single typed value, and
 * no state is kept between calls.
 */
using System.Data;
using System.Collections.Generic;



namespace JaltaLio.DataAccess.Database
{
    public class Practices_Versions : DataAccessObject, IPractices_Versions
    {
        public DataSet GetNames()
        {
            // Practices with no version link, or whose version has no name, are grouped under
            // 'None'. The IFNULL on Programs.Name keeps rows whose program join found nothing, so
            // such a practice still counts with JaltaLio ones. Only enabled cloud practices that
            // also match a row in practices.practices take part. Groups are ordered by the
            // smallest SortableName in each, and a group whose rows all lack a version has a null
            // minimum.
            string strSQL = @"
                SELECT
                    IFNULL(Versions.Name, 'None') AS Name
                FROM {PracticesPrefix}Practices AS Practices
                    INNER JOIN practices.practices AS PracticesInfo ON Practices.MembershipUserName = PracticesInfo.MembershipUserName
                    LEFT JOIN {PracticesPrefix}PracticesVersions AS PracticesVersions ON (Practices.PracticeId = PracticesVersions.PracticeId)
                    LEFT JOIN {PracticesPrefix}Versions AS Versions ON (PracticesVersions.VersionId = Versions.Id)
                    LEFT JOIN {PracticesPrefix}Programs AS Programs ON (PracticesVersions.ProgramId = Programs.Id)
                WHERE IFNULL(Programs.Name, 'JaltaLio') = 'JaltaLio'
                    AND Practices.Disabled = 0 
                    AND Practices.Cloud = 1 
                GROUP BY IFNULL(Versions.Name, 'None')
                ORDER BY MIN(Versions.SortableName)";

            return Client.GetDataSet(strSQL);
        }

        public string GetNameById(int versionId)
        {
            const string strSQL = "SELECT name " +
                                  "FROM {PracticesPrefix}Versions " +
                                  "WHERE id = ?id;";

            var parameters = new Dictionary<string, object>
            {
                {"?id", versionId }
            };

            // Like the other lookups here, the result is whatever Client.GetValue yields for the
            // first column of the matching row.
            return Client.GetValue<string>(strSQL, parameters);
        }

        public string GetSortableNameById(int versionId)
        {
            const string strSQL = "SELECT SortableName " +
                                  "FROM {PracticesPrefix}Versions " +
                                  "WHERE id = ?id;";

            var parameters = new Dictionary<string, object>
            {
                {"?id", versionId }
            };

            return Client.GetValue<string>(strSQL, parameters);
        }
        
        /// <summary>
        /// Matching is by name, so the result depends on names being distinct in the Versions
        /// table.
        /// </summary>
        public int GetIdByName(string name)
        {
            const string strSQL = "SELECT Id " +
                                  "FROM {PracticesPrefix}Versions " +
                                  "WHERE name = ?name;";

            var parameters = new Dictionary<string, object>
            {
                {"?name", name }
            };

            return Client.GetValue<int>(strSQL, parameters);
        }

        public string GetSortableNameByName(string name)
        {
            const string strSQL = "SELECT SortableName " +
                                  "FROM {PracticesPrefix}Versions " +
                                  "WHERE name = ?name;";

            var parameters = new Dictionary<string, object>
            {
                {"?name", name }
            };

            return Client.GetValue<string>(strSQL, parameters);
        }
    }
}
