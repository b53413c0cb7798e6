/*
 * Reads and maintains pivot table definitions through Client. Get loads the set named
 * "PivotTables35", and two GET methods return int storage ids for a given pivot table id. Insert
 * and Update send the descriptive fields, while UpdateRptSql and UpdatePivotTable each write one
 * further field on separate sub-routes. None of the writes here clears a cache entry, unlike most
 * accessors beside it.
 */
using System;
using System.Data;
using System.Collections.Generic;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class PivotTables35 : DataAccessObject, IPivotTables35
    {
        public DataSet Get() {
            return Client.GetDataSetByName("PivotTables35");
        }
        /// <summary>
        /// Both storage-id getters send the same single key and differ only in route, each
        /// returning whatever int Execute&lt;int&gt; yields.
        /// </summary>
        public int GetPivotTableStorageIdById(int nPivotTableId)
        {
            var param = new Dictionary<string, object> 
                    { 
                        { "nPivotTableId", nPivotTableId }, 
                    };
            var result = Client.Execute<int>("PivotTables35/GetPivotTableStorageIdById", "GET", param);
            return result;
        }

        public int GetPivotTableSqlStorageIdById(int nPivotTableId)
        {
            var param = new Dictionary<string, object> 
                    { 
                        { "nPivotTableId", nPivotTableId }, 
                    };
            var result = Client.Execute<int>("PivotTables35/GetPivotTableSqlStorageIdById", "GET", param);
            return result;
        }

        /// <summary>
        /// Insert and Update carry the sort SQL and the help text but not the report SQL or the
        /// pivot table bytes. Those two are written only through UpdateRptSql and UpdatePivotTable.
        /// </summary>
        public int Insert(string strName, int nPivotTableType, int nPivotTableSubType, string strRptHelp, string strRptSortSql, string strLanguageCode, bool bDisabled)
        {
            var param = new Dictionary<string, object> 
                    { 
                        { "strName", strName }, 
                        { "nPivotTableType", nPivotTableType }, 
                        { "nPivotTableSubType", nPivotTableSubType }, 
                        { "strRptHelp", strRptHelp }, 
                        { "strRptSortSql", strRptSortSql }, 
                        { "strLanguageCode", strLanguageCode }, 
                        { "bDisabled", bDisabled }, 
                    };
            var result = Client.Execute<int>("PivotTables35", "POST", param);
            return result;
        }

        public void Update(int nPivotTableId, string strName, int nPivotTableType, int nPivotTableSubType, string strRptHelp, string strRptSortSql, string strLanguageCode, bool bDisabled)
        {
            var param = new Dictionary<string, object> 
                    { 
                        { "nPivotTableId", nPivotTableId }, 
                        { "strName", strName }, 
                        { "nPivotTableType", nPivotTableType }, 
                        { "nPivotTableSubType", nPivotTableSubType }, 
                        { "strRptHelp", strRptHelp }, 
                        { "strRptSortSql", strRptSortSql }, 
                        { "strLanguageCode", strLanguageCode }, 
                        { "bDisabled", bDisabled }, 
                    };
            Client.Execute("PivotTables35", "PUT", param);
        }

        /// <summary>
        /// The SQL text is passed as a plain string value, and nothing here checks or escapes it
        /// before it is sent.
        /// </summary>
        public void UpdateRptSql(int nPivotTableId, string strRptSql)
        {
            var param = new Dictionary<string, object> 
                    { 
                        { "nPivotTableId", nPivotTableId }, 
                        { "strRptSql", strRptSql }, 
                    };
            Client.Execute("PivotTables35/UpdateRptSql", "PUT", param);
        }

        /// <summary>
        /// The byte array is placed in the dictionary as a single object value, and a null or empty
        /// buffer is passed along unchanged.
        /// </summary>
        public void UpdatePivotTable(int nPivotTableId, Byte[] bufferPivotTable)
        {
            var param = new Dictionary<string, object> 
                    { 
                        { "nPivotTableId", nPivotTableId }, 
                        { "bufferPivotTable", bufferPivotTable }, 
                    };
            Client.Execute("PivotTables35/UpdatePivotTable", "PUT", param);
        }
    }
}
