/*
 * Keeps the provider ids tied to each HL7 message server id in the
 * hl7messageserverlimitbyproviders table. Get reads the whole set by name through Client. Insert
 * and Delete write with parameterized statements, then pass that same name to
 * DataSetCaching.Update and, when a CacheClient exists, to ClearCache.
 */
using System.Collections.Generic;
using System.Data;
using System.Net.Http;
using System.Xml.Serialization;
using MySql.Data.MySqlClient;

namespace JaltaLio.DataAccess.Database
{
	public class HL7MessageServerLimitByProviders : DataAccessObject, IHL7MessageServerLimitByProviders
	{
		public DataSet Get()
		{
			var result = Client.GetDataSetByName("HL7MessageServerLimitByProviders");

			return result;
		}

		public int Insert(int hl7messageserverid, int Providerid)
		{
			const string QQQ = @"INSERT INTO hl7messageserverlimitbyproviders (hl7messageserverid, Providerid) VALUES (?hl7messageserverid, ?Providerid)";
			var QQQParams = new Dictionary<string, object> {
				{"?hl7messageserverid", hl7messageserverid},
				{"?Providerid", Providerid}
			};

			var result = Client.Execute(QQQ, QQQParams);

			// Uses the same name that Get reads, so a rename must change both places together.
			Client.DataSetCaching.Update("HL7MessageServerLimitByProviders");
			if ( Client.CacheClient != null )
			{
				Client.CacheClient.ClearCache("HL7MessageServerLimitByProviders");
			}

			return result;
		}

		public void Delete(int hl7messageserverid)
		{
			// Matches on the server id alone, so one call removes every provider row of that
			// server.
			const string QQQ = @"DELETE FROM hl7messageserverlimitbyproviders WHERE HL7MessageServerID=?HL7MessageServerid";
			var QQQParams = new Dictionary<string, object> {
				{"?HL7MessageServerid", hl7messageserverid}
			};

			Client.Execute(QQQ, QQQParams);

			Client.DataSetCaching.Update("HL7MessageServerLimitByProviders");
			if ( Client.CacheClient != null )
			{
				Client.CacheClient.ClearCache("HL7MessageServerLimitByProviders");
			}
		}
	}
}
