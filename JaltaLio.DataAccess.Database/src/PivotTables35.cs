/*
 * Reads and writes rows of the PivotTables35 table, each of which holds two payloads: a binary
 * PivotTable value and a PivotTableSql text. Insert and Update set only the descriptive columns.
 * UpdatePivotTable and UpdateRptSql write the payloads, the two getters read them back as bytes,
 * and the two Delete methods clear them. An absent binary payload is NULL and an absent text
 * payload is an empty string, and the GetAllIds queries test for exactly those states. None of
 * these methods call Client.DataSetCaching or CacheClient.
 */
using JaltaLio.Storage;
using System;
using System.Data;
using System.Collections.Generic;
using System.Text;

namespace JaltaLio.DataAccess.Database
{
    public class PivotTables35 : DataAccessObject, IPivotTables35
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("PivotTables35");
        }

        public DataRow GetById(int id)
        {
            string strSql = "SELECT * FROM PivotTables35 WHERE PivotTableId = ?PivotTableId";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?PivotTableId", id }
            };

            return Client.GetDataRow(strSql, parameters);
        }

        /// <summary>
        /// Both storage-id getters pass the same table, key column and id. They differ only in the
        /// id column, the storage name and the extension: PivotTableStorageId with xml here,
        /// PivotTableSqlStorageId with txt below.
        /// </summary>
        public int GetPivotTableStorageIdById(int nPivotTableId)
        {
            return Client.Storage.GetStorageIdBy("PivotTables35", "PivotTableId", nPivotTableId, "PivotTableStorageId", "PivotTables35/PivotTable", false, "xml");
        }

        public int GetPivotTableSqlStorageIdById(int nPivotTableId)
        {
            return Client.Storage.GetStorageIdBy("PivotTables35", "PivotTableId", nPivotTableId, "PivotTableSqlStorageId", "PivotTables35/PivotTableSql", false, "txt");
        }

        /// <summary>
        /// PivotTable and PivotTableSql are not in the column list, so a new row has neither
        /// payload until UpdatePivotTable or UpdateRptSql is called. Returns the value
        /// Client.Execute reports.
        /// </summary>
        public int Insert(string strName, int nPivotTableType, int nPivotTableSubType, string strRptHelp, string strRptSortSql, string strLanguageCode, bool bDisabled)
        {
            string strSql = "INSERT INTO pivottables35 (PivotTableName, PivotTableType, PivotTableSubType, PivotTableHelp, PivotTableSortSql, PivotTableLanguage, Disabled) VALUES (?name, ?pivottabletype, ?pivottablesubtype, ?pivottablehelp, ?pivottablesortsql, ?pivottablelanguage, ?disabled);";
            
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?name", strName },
                { "?pivottabletype", nPivotTableType },
                { "?pivottablesubtype", nPivotTableSubType },
                { "?pivottablehelp", strRptHelp },
                { "?pivottablesortsql", strRptSortSql },
                { "?pivottablelanguage", strLanguageCode },
                { "?disabled", bDisabled}
            };

            return Client.Execute(strSql, parameters);
        }

        /// <summary>
        /// Overwrites every descriptive column, Disabled included, so callers must pass current
        /// values for fields they do not mean to change. The payload columns are left alone.
        /// </summary>
        public void Update(int nPivotTableId, string strName, int nPivotTableType, int nPivotTableSubType, string strRptHelp, string strRptSortSql, string strLanguageCode, bool bDisabled)
        {
            string strSql = "UPDATE pivottables35 SET PivotTableName = ?name, PivotTableType = ?pivottabletype, PivotTableSubType = ?pivottablesubtype, PivotTableHelp = ?pivottablehelp, PivotTableSortSql = ?pivottablesortsql, PivotTableLanguage = ?pivottablelanguage, Disabled = ?disabled WHERE PivotTableId = ?pivottableid;";
            
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?name", strName },
                { "?pivottabletype", nPivotTableType },
                { "?pivottablesubtype", nPivotTableSubType },
                { "?pivottablehelp", strRptHelp},
                { "?pivottablesortsql", strRptSortSql},
                { "?pivottablelanguage", strLanguageCode },
                { "?disabled",  bDisabled},
                { "?pivottableid",  nPivotTableId }
            };


            Client.Execute(strSql, parameters);
        }

        /// <summary>
        /// Passing an empty string leaves the row in the same state DeletePivotTableSqlById
        /// produces, so the row then drops out of GetAllIdsWithPivotTableSql.
        /// </summary>
        public void UpdateRptSql(int nPivotTableId, string strRptSql)
        {
            string strSql = "UPDATE pivottables35 SET pivottablesql = ?strRptSql WHERE PivotTableId = ?pivottableid;";
            
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?pivottableid",  nPivotTableId },
                { "?strRptSql", strRptSql}
            };

            Client.Execute(strSql, parameters);
        }

        public DataSet GetAllIdsWithPivotTable()
        {
            // NULL marks a missing binary payload, which is the state DeletePivotTableById writes.
            string strSql = "SELECT PivotTableId FROM pivottables35 WHERE !ISNULL(PivotTable)";

            return Client.GetDataSet(strSql);
        }

        public DataSet GetAllIdsWithPivotTableSql()
        {
            // Under SQL comparison rules a NULL PivotTableSql makes this test unknown rather than
            // true, so rows with NULL and rows with '' are both left out.
            string strSql = "SELECT PivotTableId FROM pivottables35 WHERE PivotTableSql != ''";
            
            return Client.GetDataSet(strSql);
        }

        public byte[] GetPivotTableById(int nPivotTableId)
        {
            string strSql = "SELECT PivotTable FROM pivottables35 WHERE PivotTableId = ?PivotTableId;";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?PivotTableId",  nPivotTableId }
            };

            return Client.GetValue<byte[]>(strSql, parameters);
        }

        public byte[] GetPivotTableSqlById(int nPivotTableId)
        {
            string strSql = "SELECT PivotTableSql FROM pivottables35 WHERE PivotTableId = ?PivotTableId;";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?PivotTableId",  nPivotTableId }
            };
            var ret = Client.GetValue<string>(strSql, parameters);
            // The text is converted to UTF-8 bytes, so characters outside ASCII are kept.
            return Encoding.UTF8.GetBytes(ret);
        }        

        /// <summary>
        /// Clears only the binary payload by setting it to NULL; the row and its other columns
        /// stay.
        /// </summary>
        public void DeletePivotTableById(int nPivotTableId)
        {
            string strSql = "UPDATE pivottables35 SET PivotTable = NULL WHERE PivotTableId = ?PivotTableId;";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?PivotTableId",  nPivotTableId }
            };

            Client.Execute(strSql, parameters);
        }        

        /// <summary>
        /// Uses an empty string rather than NULL, which is the form GetAllIdsWithPivotTableSql
        /// checks for.
        /// </summary>
        public void DeletePivotTableSqlById(int nPivotTableId)
        {
            string strSql = "UPDATE pivottables35 SET PivotTableSql = '' WHERE PivotTableId = ?PivotTableId;";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?PivotTableId",  nPivotTableId }
            };

            Client.Execute(strSql, parameters);
        }    

        /// <summary>
        /// The whole buffer is bound as one parameter and replaces any earlier payload;
        /// GetPivotTableById reads it back.
        /// </summary>
        public void UpdatePivotTable(int nPivotTableId, byte[] bufferPivotTable)
        {
            string strSql = "UPDATE pivottables35 SET PivotTable=?pivottable WHERE PivotTableId=?pivottableid";

            Dictionary<string, Object> parameters = new Dictionary<string, Object>
            {
                 { "?pivottable", bufferPivotTable },
                 { "?pivottableid", nPivotTableId }
            };

            Client.Execute(strSql, parameters);
        }
    }
}
