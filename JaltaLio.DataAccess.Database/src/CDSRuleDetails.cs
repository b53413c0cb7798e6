/*
 * Reads and writes rows of the CDSRuleDetails table through the shared Client. Get returns the
 * whole table as a named DataSet, and GetByCDSRuleid returns one rule's detail rows sorted by
 * SearchOrder. Insert and Delete change rows, then refresh that named dataset and clear the cache
 * entry of the same name, so later Get calls see the change.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
	public class CDSRuleDetails : DataAccessObject, ICDSRuleDetails
	{
		public DataSet Get()
		{
			// nameof yields "CDSRuleDetails", the same key that Insert and Delete refresh and
			// clear.
			return Client.GetDataSetByName(nameof(CDSRuleDetails));
		}

		public DataTable GetByCDSRuleid(int nCDSRuleid)
		{
			// The rule id is bound as a parameter, not pasted into the SQL. Sorting by SearchOrder
			// returns rows in the order given by nSearchOrder at insert time.
			string strQy = "SELECT * FROM CDSRuleDetails WHERE cdsruleid = ?nCDSRuleid ORDER BY SearchOrder";
			Dictionary<string, object> prmList = new Dictionary<string, object>();
			prmList.Add("?nCDSRuleid", nCDSRuleid);
			return Client.GetDataTable(strQy, prmList);
		}

		public int Insert(int nCDSRuleId, int nOpenParen, int nSearchField, int nCompareType, string strRangeField1String, string strRangeField1String2,
			string strRangeField2String, string strRangeField2String2, int nCloseParen, int nAndOr, int nSearchOrder,
			int nSearchNameId, int nDiagCodeIcdVersion)
		{
			// Adds one detail row per call. Each placeholder must match a key in prmList exactly,
			// or that value is not bound.
			string sql = "INSERT INTO CDSRuleDetails (CDSRuleId, OpenParen, SearchField, CompareType, RangeField1String, " +
				"RangeField1String2, RangeField2String, RangeField2String2, CloseParen, AndOr, SearchOrder, " +
				"SearchNameId, diagCodeIcdVersion) VALUES (?cdsruleid,?openparen,?searchfield,?comparetype,?rangefield1string,?rangefield1string2,?rangefield2string," +
				"?rangefield2string2,?closeparen,?andor,?searchorder,?searchnameid, ?diagcodeicdversion)";

			Dictionary<string, object> prmList = new Dictionary<string, object>();
			prmList.Add("?cdsruleid", nCDSRuleId);
			prmList.Add("?openparen", nOpenParen);
			prmList.Add("?searchfield", nSearchField);
			prmList.Add("?comparetype", nCompareType);
			prmList.Add("?rangefield1string", strRangeField1String);
			prmList.Add("?rangefield1string2", strRangeField1String2);
			prmList.Add("?rangefield2string", strRangeField2String);
			prmList.Add("?rangefield2string2", strRangeField2String2);
			prmList.Add("?closeparen", nCloseParen);
			prmList.Add("?andor", nAndOr);
			prmList.Add("?searchorder", nSearchOrder);
			prmList.Add("?searchnameid", nSearchNameId);
			prmList.Add("?diagcodeicdversion", nDiagCodeIcdVersion);

			int affectedRowCount = Client.Execute(sql, prmList);

			// Refresh and clear run only after Execute returns. CacheClient may be null, and the
			// ?. operator then skips the clear.
			Client.DataSetCaching.Update(nameof(CDSRuleDetails));
			Client.CacheClient?.ClearCache(nameof(CDSRuleDetails));

			return affectedRowCount;
		}

		public void Delete(int nCDSRuleId)
		{
			// Removes every detail row of one rule in a single statement. The row count from
			// Execute is not returned.
			string sql = "DELETE FROM CDSRuleDetails WHERE CDSRuleId=?cdsruleid";
			Dictionary<string, object> prmList = new Dictionary<string, object>();
			prmList.Add("?cdsruleid", nCDSRuleId);

			Client.Execute(sql, prmList);
			Client.DataSetCaching.Update(nameof(CDSRuleDetails));
			Client.CacheClient?.ClearCache(nameof(CDSRuleDetails));
		}
	}
}
