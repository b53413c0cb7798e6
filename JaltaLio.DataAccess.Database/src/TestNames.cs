/*
 * Maintains the list of test names, each with a disabled flag and a SNOMED code. It also combines
 * that list with the sub-test names for list screens.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess.Database
{
    public class TestNames : DataAccessObject, ITestNames
    {
        public DataSet GetForListView() {
			// The SNOMED code is returned under the alias Tag1, the same Tag naming the other list
			// queries use for extra values.
			String strSql = "SELECT testnameid, testname, disabled, snomed AS Tag1 FROM TestNames ORDER BY TestName";
			Dictionary<String, Object> parameters = new Dictionary<String, Object>();
			return Client.GetDataSet(strSql, parameters);
        }

		/// <summary>
		/// Matches the name exactly. For an unknown name, the result is whatever Client.GetValue
		/// gives when no row is found.
		/// </summary>
		public Int32 GetIdByTestName(String strTestName) {
			String strQry = "SELECT testnameid FROM TestNames WHERE TestName=?testname";
			Dictionary<String, Object> parameters = new Dictionary<String, Object>();
			parameters.Add("?testname", strTestName);
			return Client.GetValue<Int32>(strQry, parameters);
		}
		
		public Int32 Insert(String strTestName, Boolean disabled, String strSnomed) {
			String strQry = "INSERT INTO TestNames (TestName, Disabled, Snomed) VALUES (?testname, ?disabled, ?strSnomed)";
			Dictionary<String, Object> parameters = new Dictionary<String, Object>();
			parameters.Add("?testname", strTestName);
			parameters.Add("?disabled", disabled);
            parameters.Add("?strSnomed", strSnomed);
			// The value Client.Execute returns is handed back as the new test name id.
			return Client.Execute(strQry, parameters);			
		}
		
		public void Update(Int32 TestNameId, String strTestName, Boolean disabled, String strSnomed) {			
			String strQry = "UPDATE TestNames SET TestName = ?strTestName, Snomed = ?strSnomed, Disabled = ?disabled WHERE TestNameId = ?TestNameId";
			Dictionary<String, Object> parameters = new Dictionary<String, Object>();
			parameters.Add("?strTestName", strTestName);
			parameters.Add("?strSnomed", strSnomed);
			parameters.Add("?disabled", disabled);
            parameters.Add("?TestNameId", TestNameId);
			Client.Execute(strQry, parameters);	
		}

        /// <summary>
        /// Packs this list and the sub-test names list into one DataSet as tables named "TestNames"
        /// and "SubTestNames", so a single call feeds both lists.
        /// </summary>
        public DataSet GetForListViews() {
            DataSet dsCombined = new DataSet();
            dsCombined.AddDataTables(GetForListView(), "TestNames");
            dsCombined.AddDataTables(Client.SubTestNames.GetForListView(), "SubTestNames");
            return dsCombined;
        }
    }
}
