/*
 * Loads, inserts and updates rows of the ReviewSystems table. Both writers refresh
 * Client.DataSetCaching and clear the CacheClient entry after the statement runs, so Get, which
 * loads the table by name, reflects the change.
 */
using System;
using System.Data;
using JaltaLio.Tracing;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Database
{
	/// <summary>
	/// Business Access Object - ReviewSystems table
	/// </summary>
	public class ReviewSystems : DataAccessObject, IReviewSystems
	{
		// SELECT Review of Systems
		public DataSet Get()
		{
			return Client.GetDataSetByName("ReviewSystems");
		}

		// INSERT Review of Systems
		public int Insert(string strSystemName, int nROSTemplateId, bool bDisabled)
		{
			// Rows are never deleted here; the Disabled flag is how this class retires a system,
			// and the value Execute returns is passed back after the caches are refreshed.
			string sql = @"INSERT INTO ReviewSystems (SystemName, ROSTemplateId, Disabled) VALUES (?systemname,?rostemplateid,?disabled)";

			Dictionary<string, object> parameters = new Dictionary<string, object> {
				{ "?systemname", strSystemName },
				{ "?rostemplateid", nROSTemplateId },
				{ "?disabled", bDisabled }
			};

			int id = Client.Execute( sql, parameters );
			Client.DataSetCaching.Update("ReviewSystems");
			Client.CacheClient?.ClearCache("ReviewSystems");

			return id;
		}

		// SAVE (UPDATE) Review of Systems
		public void Update(int nReviewSystemID, string strSystemName, int nROSTemplateId, bool bDisabled)
		{
			// Finds the row by ReviewSystemID and overwrites the name, template id and Disabled
			// flag together.
			string sql = @"UPDATE ReviewSystems SET SystemName=?systemname, ROSTemplateId=?rostemplateid, Disabled=?disabled WHERE ReviewSystemID=?reviewsystemid";

			Dictionary<string, object> parameters = new Dictionary<string, object> {
				{ "?systemname", strSystemName },
				{ "?rostemplateid", nROSTemplateId },
				{ "?disabled", bDisabled },
				{ "?reviewsystemid", nReviewSystemID }
			};

			Client.Execute( sql, parameters );
			Client.DataSetCaching.Update("ReviewSystems");
			Client.CacheClient?.ClearCache("ReviewSystems");
		}
	}
}
