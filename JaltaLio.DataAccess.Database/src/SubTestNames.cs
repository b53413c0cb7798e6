/*
 * Queries and writes the SubTestNames table through the inherited Client, binding every value as a
 * named parameter. The list-view query returns every row with its Disabled and Loinc columns. The
 * combo-box query returns only the id and name of enabled rows, and both queries sort by name.
 * Insert and Update refresh no named data set or cache, and every read is a direct query.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class SubTestNames : DataAccessObject, ISubTestNames
    {
        #region Get

        public DataSet GetForListView()
        {
            string strQuery = "SELECT subtestnameid, subtestname, Disabled, Loinc FROM SubTestNames ORDER BY SubTestName";

            // An empty dictionary is passed because this query has no parameters.
            var values = new Dictionary<string, object>();

            return Client.GetDataSet(strQuery, values);
        }

        public DataSet GetForComboBox()
        {
            string strQuery = "SELECT SubTestNameId, SubTestName FROM SubTestNames WHERE Disabled=0 ORDER BY SubTestName";

            var values = new Dictionary<string, object>();

            return Client.GetDataSet(strQuery, values);
        }

        public DataRow GetById(int SubTestNameId)
        {
            string strQuery = "SELECT * FROM SubTestNames WHERE SubTestNameId=?subtestnameid";

            var values = new Dictionary<string, object>() { { "?subtestnameid", SubTestNameId } };

            return Client.GetDataRow(strQuery, values);
        }

        public string GetNameById(int SubTestNameId)
        {
            // Reuses GetById and falls back to an empty string when no row comes back.
            DataRow row = GetById(SubTestNameId);
            if (row is object)
                return Convert.ToString(row["SubTestName"]);
            return string.Empty;
        }

        public int GetIdBySubTestName(string strSubTestName)
        {
            // Looks up by the name value itself rather than by id, through Client.GetValue<int>.
            string strQuery = "SELECT subtestnameid FROM SubTestNames WHERE SubTestName=?subtestname";

            var values = new Dictionary<string, object>() { { "?subtestname", strSubTestName } };

            return Client.GetValue<int>(strQuery, values);
        }

        #endregion

        #region Insert / Update

        public int Insert(string strSubTestName, bool disabled, string strLoinc)
        {
            string strQuery = "INSERT INTO SubTestNames (SubTestName, Disabled, Loinc) VALUES (?subtestname, ?disabled, ?strLoinc)";

            var values = new Dictionary<string, object>()
            {
                { "?subtestname", strSubTestName },
                { "?disabled", disabled },
                { "?strLoinc", strLoinc }
            };

            // Returns Client.Execute's result directly; no cache step follows.
            return Client.Execute(strQuery, values);
        }

        public void Update(int SubTestNameId, string strSubTestName, bool disabled, string strLoinc)
        {
            // Writes name, Disabled and Loinc together for the row whose id matches.
            string strQuery = "UPDATE SubTestNames SET SubTestName = ?subtestname, Disabled = ?disabled, Loinc = ?strLoinc WHERE SubTestNameId = ?subtestnameid";

            var values = new Dictionary<string, object>()
            {
                { "?subtestname", strSubTestName },
                { "?disabled", disabled },
                { "?subtestnameid", SubTestNameId },
                { "?strLoinc", strLoinc }
            };

            Client.Execute(strQuery, values);
        }

        #endregion
    }
}
