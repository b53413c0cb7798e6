/*
 * Manages the patient list rules themselves using the same pattern as the details. Get reads by
 * the name "PatientListRules". Insert, Update and Delete each call Client first, then clear the
 * cache under that name if a CacheClient exists. Only "PatientListRules" is cleared here, while
 * "PatientListRuleDetails" is cleared by PatientListRuleDetails' own writes.
 */
namespace JaltaLio.DataAccess.Web
{
	using JaltaLio.DataAccess;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;
	using System.Data;

	public class PatientListRules : DataAccessObject, IPatientListRules, IDataAccessObject, IDataAccessCacheObject
	{
		public DataSet Get()
		{
			return Client.GetDataSetByName("PatientListRules");
		}

		/// <summary>
		/// ePatientListRuleType is a plain int, so any enum value a caller holds must be cast
		/// before the call.
		/// </summary>
		public int Insert(string strRuleName, int ePatientListRuleType)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>
			{
				{ "strRuleName", strRuleName },
				{ "ePatientListRuleType", ePatientListRuleType }
			};
			int num = Client.Execute<int>("PatientListRules", "POST", dictionary, 0);
			ICacheClient cacheClient = Client.CacheClient;
			if (cacheClient != null)
			{
				cacheClient.ClearCache("PatientListRules", null);
			}
			return num;
		}

		public void Update(int nPatientListRuleId, string strRuleName)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>
			{
				{ "nPatientListRuleId", nPatientListRuleId },
				{ "strRuleName", strRuleName }
			};
			Client.Execute("PatientListRules", "PUT", dictionary, 0);
			// Clearing happens only after Execute returns, so a failed write leaves the cached
			// rules as they were.
			Client.CacheClient?.ClearCache("PatientListRules", null);
		}

		public void Delete(int nPatientListRuleId)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>
			{
				{ "nPatientListRuleId", nPatientListRuleId }
			};
			Client.Execute("PatientListRules", "DELETE", dictionary, 0);
			Client.CacheClient?.ClearCache("PatientListRules", null);
		}
	}
}
