/*
 * Manages the practice ids that each HL7 message server assigns to a provider, stored in
 * HL7MessageServerPracticeIds and keyed by server id and provider id. GetByHL7MessageServerId
 * joins Providers to list the provider id, name and practice id for one server. InsertIfNotExists
 * works on a separate HL7MessageServerPatientPracticeIds table of patient and provider pairs,
 * guarded by the private exists check. Each write then refreshes the HL7MessageServerPracticeIds
 * data set under its cached name and clears the cache client when one is set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net.Http;
using System.Xml.Serialization;
using MySql.Data.MySqlClient;

namespace JaltaLio.DataAccess.Database
{
	public class HL7MessageServerPracticeIds : DataAccessObject, IHL7MessageServerPracticeIds
	{
		public DataSet Get()
		{
			var result = Client.GetDataSetByName("HL7MessageServerPracticeIds");

			return result;
		}

		public DataTable GetByHL7MessageServerId(int nHL7MessageServerId)
		{
			// Because this is an inner join, a practice id row whose ProviderId has no match in
			// Providers is left out of the result.
			const string qqq = @"SELECT Providers.ProviderId, Providers.Provider, HL7MessageServerPracticeIds.PracticeId
                            FROM Providers
                            INNER JOIN HL7MessageServerPracticeIds ON Providers.ProviderId = HL7MessageServerPracticeIds.ProviderId
                            WHERE HL7MessageServerPracticeIds.HL7MessageServerId = ?Id";
			var qqqParams = new Dictionary<string, object> {
				{"?Id", nHL7MessageServerId}
			};
			return Client.GetDataTable(qqq, qqqParams);
		}

		public int Insert(int nHL7MessageServerId, int nProviderId, string strPracticeId)
		{
			const string QQQ = @"INSERT INTO HL7MessageServerPracticeIds (HL7MessageServerId, ProviderId, PracticeId ) VALUES (?HL7MessageServerId, ?ProviderId, ?PracticeId )";
			var QQQParams = new Dictionary<string, object> {
				{"?HL7MessageServerId", nHL7MessageServerId},
				{"?ProviderId", nProviderId},
				{"?PracticeId", strPracticeId}
			};

			var result = Client.Execute(QQQ, QQQParams);

			Client.DataSetCaching.Update("HL7MessageServerPracticeIds");
			if ( Client.CacheClient != null )
			{
				Client.CacheClient.ClearCache("HL7MessageServerPracticeIds");
			}

			return result;
		}
		/// <summary>
		/// Returns -1 without writing when the pair is already stored; otherwise it returns what
		/// Client.Execute reports. The check and the insert run as two separate statements.
		/// </summary>
		public int InsertIfNotExists( int nPatientId, int nProviderId )
		{
			if ( exists(nPatientId, nProviderId) ) return -1;
			const string QQQ = @"INSERT INTO HL7MessageServerPatientPracticeIds (PatientId, ProviderId ) VALUES (?PatientId, ?ProviderId )";
			var QQQParams = new Dictionary<string, object> {
				{"?PatientId", nPatientId},
				{"?ProviderId", nProviderId}
			};

			var result = Client.Execute(QQQ, QQQParams);

			Client.DataSetCaching.Update("HL7MessageServerPracticeIds");
			if ( Client.CacheClient != null )
			{
				Client.CacheClient.ClearCache("HL7MessageServerPracticeIds");
			}

			return result;
		}

		/// <summary>
		/// Changes only PracticeId for the given server and provider pair; if no row matches, the
		/// statement affects nothing and adds no row.
		/// </summary>
		public void Update(int nHL7MessageServerId, int nProviderId, string strPracticeId)
		{
			const string QQQ = @"UPDATE HL7MessageServerPracticeIds SET PracticeId = ?PracticeId WHERE HL7MessageServerId = ?HL7MessageServerId AND ProviderId = ?ProviderId";
			var QQQParams = new Dictionary<string, object> {
				{"?HL7MessageServerId", nHL7MessageServerId},
				{"?ProviderId", nProviderId},
				{"?PracticeId", strPracticeId}
			};

			Client.Execute(QQQ, QQQParams);

			Client.DataSetCaching.Update("HL7MessageServerPracticeIds");
			if ( Client.CacheClient != null )
			{
				Client.CacheClient.ClearCache("HL7MessageServerPracticeIds");
			}
		}

		/// <summary>
		/// Unlike the Delete methods that match on the server id alone, this removes only the row
		/// of one provider for the server.
		/// </summary>
		public void Delete(int nHL7MessageServerId, int nProviderId)
		{
			const string QQQ = @"DELETE FROM HL7MessageServerPracticeIds WHERE HL7MessageServerId = ?HL7MessageServerId AND ProviderId = ?ProviderId";
			var QQQParams = new Dictionary<string, object> {
				{"?HL7MessageServerId", nHL7MessageServerId},
				{"?ProviderId", nProviderId}
			};

			Client.Execute(QQQ, QQQParams);

			Client.DataSetCaching.Update("HL7MessageServerPracticeIds");
			if ( Client.CacheClient != null )
			{
				Client.CacheClient.ClearCache("HL7MessageServerPracticeIds");
			}
		}

		/// <summary>
		/// Counts the matching patient and provider rows, and any count above zero, such as 1 or 2,
		/// means the pair is present.
		/// </summary>
		private bool exists (int nPatientId, int nProviderId )
		{
			const string QQQ = @"SELECT COUNT(*) FROM HL7MessageServerPatientPracticeIds WHERE PatientId = ?PatientId AND ProviderId = ?ProviderId";
			var QQQParams = new Dictionary<string, object> {
				{"?PatientId", nPatientId},
				{"?ProviderId", nProviderId}
			};

			var result = Client.GetValue<Int32>(QQQ, QQQParams);

			return result > 0;
		}

	}
}
