/*
 * Stores, for each HL7 message server, which procedure goes with which consent document template,
 * consent package and treatment plan, in the HL7MessageServerProcedures table. Get reads the whole
 * set by its cached name. Insert and Delete change rows with parameterized statements, then
 * refresh that named data set and clear the cache client when one is present.
 */
using System.Collections.Generic;
using System.Data;
using System.Net.Http;
using System.Xml.Serialization;
using MySql.Data.MySqlClient;

namespace JaltaLio.DataAccess.Database
{
	public class HL7MessageServerProcedures : DataAccessObject, IHL7MessageServerProcedures
	{
		public DataSet Get()
		{
			var result = Client.GetDataSetByName("HL7MessageServerProcedures");

			return result;
		}

		/// <summary>
		/// All five ids are written as given, and the code does not check that they exist or are
		/// nonzero.
		/// </summary>
		public int Insert(int hl7messageserverid, int procedureid, int consentdocumenttemplateid, int consentpackageid, int treatmentplanid)
		{
			const string QQQ = @"INSERT INTO HL7MessageServerProcedures (hl7messageserverid, procedureid, consentdocumenttemplateid, consentpackageid, treatmentplanid) VALUES (?hl7messageserverid, ?procedureid, ?consentdocumenttemplateid, ?consentpackageid, ?treatmentplanid)";
			var QQQParams = new Dictionary<string, object> {
				{"?hl7messageserverid", hl7messageserverid},
				{"?procedureid", procedureid},
				{"?consentdocumenttemplateid", consentdocumenttemplateid},
				{"?consentpackageid", consentpackageid},
				{"?treatmentplanid", treatmentplanid}
			};

			var result = Client.Execute(QQQ, QQQParams);

			Client.DataSetCaching.Update("HL7MessageServerProcedures");
			if ( Client.CacheClient != null )
			{
				Client.CacheClient.ClearCache("HL7MessageServerProcedures");
			}

			return result;
		}

		public void Delete(int hl7messageserverid)
		{
			// Removes all procedure rows of the server in one statement.
			const string QQQ = @"DELETE FROM HL7MessageServerProcedures WHERE HL7MessageServerID=?HL7MessageServerid";
			var QQQParams = new Dictionary<string, object> {
				{"?HL7MessageServerid", hl7messageserverid}
			};

			Client.Execute(QQQ, QQQParams);

			Client.DataSetCaching.Update("HL7MessageServerProcedures");
			if ( Client.CacheClient != null )
			{
				Client.CacheClient.ClearCache("HL7MessageServerProcedures");
			}
		}
	}
}
