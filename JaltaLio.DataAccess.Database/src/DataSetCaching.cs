/*
 * Records, for each named data set, the time it was last modified, so cached copies can be checked
 * against the server. The two read methods that merge tables combine the local DataSetCaching
 * table with the shared table carrying the {SharedTablesPrefix} prefix. The lookup by name and all
 * writes touch only the local table. Update makes sure a row exists, stamps it with the server
 * time, and then also stamps the row named DataSetCaching, so any change to a set moves that row
 * too.
 */
namespace JaltaLio.DataAccess.Database
{
    using System;
    using System.Collections.Generic;
    using System.Data;

    public class DataSetCaching : DataAccessObject, IDataSetCaching
    {
        #region Functions

        public DataSet Get()
        {
            // UNION ALL keeps the rows from both tables, and GROUP BY with MAX gives one row per
            // name holding the later time. For example, a set stamped 10:00 locally and 10:05 in
            // the shared table yields 10:05.
            string strSql = @"
                        SELECT DataSetName, MAX(LastModified) AS LastModified
                        FROM
                        (
                          SELECT DataSetName, LastModified
                          FROM DataSetCaching
                          UNION ALL
                          SELECT DataSetName, LastModified
                          FROM {SharedTablesPrefix}DataSetCaching
                        ) AS DataSetCaching
                        GROUP BY DataSetName;";
            DataSet ds = Client.GetDataSet(strSql, null);
            return ds;
        }

        public DateTime GetServerLastModifiedByName()
        {
            string strSql = @"
                        SELECT MAX(LastModified) AS LastModified
                        FROM
                        (
                          SELECT DataSetName, LastModified
                          FROM DataSetCaching
                          UNION ALL
                          SELECT DataSetName, LastModified
                          FROM {SharedTablesPrefix}DataSetCaching
                        ) AS DataSetCaching";
            // Returns the single newest stamp across both tables and all names, with no grouping
            // by name.
            return Client.GetValue<DateTime>(strSql, null);
        }

        public DataSet GetByDataSetNames(List<string> lstNames)
        {
            // The whole list goes in as one value under the ??DataSetNames key, and only the local
            // table is queried.
            string sql = @"SELECT * FROM DataSetCaching WHERE DataSetName IN(??DataSetNames)";
            var dict = new Dictionary<string, object> { { "??DataSetNames", lstNames } };
            DataSet ds = Client.GetDataSet(sql, dict);
            return ds;
        }

        public void Update(string strName)
        {
            // A new row gets no stamp from the insert, so the insert is always followed by the
            // update below.
            if (!exists(strName))
            {
                this.insert(strName);
            }

            this.update(strName);

            // Recursion goes one level deep: the call for "DataSetCaching" skips this branch, so
            // any other name causes exactly two stamps.
            if (strName != "DataSetCaching")
            {
                this.Update("DataSetCaching");
            }
        }

        /// <summary>
        /// The INSERT ... SELECT adds a row only when no row with that name exists, so a repeated
        /// call does not create a duplicate. It selects FROM DUAL, so one source row exists even
        /// when the table is empty.
        /// </summary>
        public void insert(string strName)
        {
            string strSql = "INSERT INTO datasetcaching (datasetname) SELECT ?datasetname FROM DUAL WHERE (SELECT COUNT(datasetid) FROM datasetcaching WHERE datasetname = ?datasetname) = 0 LIMIT 1";
            var dict = new System.Collections.Generic.Dictionary<string, object> { { "?datasetname", strName } };
            this.Client.Execute(strSql, dict, 30);
        }

        public void update(string strName)
        {
            // NOW() takes the database server's clock, not the caller's. A name with no row
            // matches nothing and changes nothing.
            string strSql = "UPDATE datasetcaching SET lastmodified = NOW() WHERE datasetname = ?datasetname";
            var dict = new System.Collections.Generic.Dictionary<string, object> { { "?datasetname", strName } };
            this.Client.Execute(strSql, dict, 30);
        }

        public bool exists(string strName)
        {
            string strSql = "SELECT COUNT(datasetid) FROM datasetcaching WHERE datasetname = ?datasetname";
            var dict = new System.Collections.Generic.Dictionary<string, object> { { "?datasetname", strName } };

            // A count above zero means at least one row with that name exists.
            return this.Client.GetValue<int>(strSql, dict, true) > 0;
        }
        #endregion
    }
}
