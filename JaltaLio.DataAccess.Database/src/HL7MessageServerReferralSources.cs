/*
 * Links HL7 message servers to referral source ids and referral source item ids in the
 * hl7messageserverreferralsources table. Get returns the cached data set by name. Each Insert or
 * Delete runs a parameterized statement, then updates that named data set and clears the cache
 * client if one is configured.
 */
using System.Collections.Generic;
using System.Data;
using System.Net.Http;
using System.Xml.Serialization;
using MySql.Data.MySqlClient;

namespace JaltaLio.DataAccess.Database
{
	public class HL7MessageServerReferralSources : DataAccessObject, IHL7MessageServerReferralSources
	{
		public DataSet Get()
		{
			var result = Client.GetDataSetByName("HL7MessageServerReferralSources");

			return result;
		}

		/// <summary>
		/// Returns the value Client.Execute gives for the insert, after the cache steps have run.
		/// </summary>
		public int Insert(int hl7messageserverid, int RefSourceId, int RefSourceItemId)
		{
			const string QQQ = @"INSERT INTO hl7messageserverreferralsources (hl7messageserverid, RefSourceId, RefSourceItemId) VALUES (?hl7messageserverid, ?RefSourceId, ?RefSourceItemId)";
			var QQQParams = new Dictionary<string, object> {
				{"?hl7messageserverid", hl7messageserverid},
				{"?RefSourceId", RefSourceId},
				{"?RefSourceItemId", RefSourceItemId}
			};

			var result = Client.Execute(QQQ, QQQParams);

			Client.DataSetCaching.Update("HL7MessageServerReferralSources");
			if ( Client.CacheClient != null )
			{
				Client.CacheClient.ClearCache("HL7MessageServerReferralSources");
			}

			return result;
		}

		public void Delete(int hl7messageserverid)
		{
			// Clears every referral source row of the server in one statement.
			const string QQQ = @"DELETE FROM hl7messageserverreferralsources WHERE HL7MessageServerID=?HL7MessageServerid";
			var QQQParams = new Dictionary<string, object> {
				{"?HL7MessageServerid", hl7messageserverid}
			};

			Client.Execute(QQQ, QQQParams);

			Client.DataSetCaching.Update("HL7MessageServerReferralSources");
			if ( Client.CacheClient != null )
			{
				Client.CacheClient.ClearCache("HL7MessageServerReferralSources");
			}
		}
	}
}
