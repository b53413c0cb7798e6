/*
 * Reads and writes the conditions of patient list rules. Get fetches the set by the name
 * "PatientListRuleDetails". Each write goes through Client and then calls ClearCache under that
 * same name, so the set that Get reads is cleared after every change made through this class.
 */
namespace JaltaLio.DataAccess.Web
{
	using JaltaLio.DataAccess;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;
	using System.Data;

	public class PatientListRuleDetails : DataAccessObject, IPatientListRuleDetails, IDataAccessObject, IDataAccessCacheObject
	{
		public DataSet Get()
		{
			return Client.GetDataSetByName("PatientListRuleDetails");
		}

		public int Insert(int nPatientListRuleId, int nOpenParen, int nSearchField, int nCompareType, string strRangeField1String, string strRangeField1String2, string strRangeField2String, string strRangeField2String2, int nCloseParen, int nAndOr, int nSearchOrder, int nSearchNameId, int nDiagCodeIcdVersion)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>
			{
				{ "nPatientListRuleId", nPatientListRuleId },
				{ "nOpenParen", nOpenParen },
				{ "nSearchField", nSearchField },
				{ "nCompareType", nCompareType },
				{ "strRangeField1String", strRangeField1String },
				{ "strRangeField1String2", strRangeField1String2 },
				{ "strRangeField2String", strRangeField2String },
				{ "strRangeField2String2", strRangeField2String2 },
				{ "nCloseParen", nCloseParen },
				{ "nAndOr", nAndOr },
				{ "nSearchOrder", nSearchOrder },
				{ "nSearchNameId", nSearchNameId },
				{ "nDiagCodeIcdVersion", nDiagCodeIcdVersion }
			};
			// The write runs before the cache is cleared. If Execute throws, the method exits with
			// the cache untouched, and when Client has no CacheClient the clear is skipped and the
			// int is still returned.
			int num = Client.Execute<int>("PatientListRuleDetails", "POST", dictionary, 0);
			ICacheClient cacheClient = Client.CacheClient;
			if (cacheClient != null)
			{
				cacheClient.ClearCache("PatientListRuleDetails", null);
			}
			return num;
		}

		/// <summary>
		/// Delete is keyed by nPatientListRuleId, the rule's id, and not by an id of a single
		/// detail.
		/// </summary>
		public void Delete(int nPatientListRuleId)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>
			{
				{ "nPatientListRuleId", nPatientListRuleId }
			};
			Client.Execute("PatientListRuleDetails", "DELETE", dictionary, 0);
			// The null-conditional call performs the same null check that Insert writes out
			// explicitly.
			Client.CacheClient?.ClearCache("PatientListRuleDetails", null);
		}
	}
}
