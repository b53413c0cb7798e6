/*
 * Keeps incoming event payloads in a prefixed FullscriptEvents table and tracks each row's
 * processing state. The parameterless UpdatePracticeId takes unprocessed rows whose PracticeId is
 * 0, reads the clinic id from the JSON content, maps it to exactly one practice and stores that
 * id. Rows that cannot be mapped are closed with an error instead. Mapped rows are then found per
 * practice, finished with UpdateAsProcessed or UpdateAsError, and purged by Delete.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;
using System.IO.Compression; 
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Mail;
using System.Net.Http.Formatting;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.Web;
using System.Web.Security;
using Newtonsoft.Json;
namespace JaltaLio.DataAccess.Database {
	public partial class FullscriptEvents : DataAccessObject, IFullscriptEvents {
		public DataTable GetPendingWithoutPracticeId()
		{
			string sql = "SELECT * FROM {PracticesPrefix}FullscriptEvents WHERE Processed = 0 AND PracticeId = 0;";
			return Client.GetDataTable(sql);
		}

		public List<int> GetPendingWithPracticeId()
		{
			// DISTINCT yields each practice with pending mapped events once, so callers can work
			// practice by practice.
			string sql = "SELECT DISTINCT PracticeId FROM {PracticesPrefix}FullscriptEvents WHERE Processed = 0 AND PracticeId > 0;";
			return Client.GetList<int>(sql);
		}

		public DataTable GetPendingByLoggedPractice()
		{
			// Scoped to the practice of the current session through Client.LoggedPracticeId.
			string sql = "SELECT * FROM {PracticesPrefix}FullscriptEvents WHERE Processed = 0 AND PracticeId = ?practiceId;";
			var parameters = new Dictionary<string, object> { { "?practiceId", Client.LoggedPracticeId } };
			return Client.GetDataTable(sql, parameters);
		}

		public int Insert(string content)
		{
			string sql = "INSERT INTO {PracticesPrefix}FullscriptEvents (Content, CreatedDate, Processed, ProcessedDate) VALUES (?Content, NOW(), 0, NOW())";
			var parameters = new Dictionary<string, object> { { "?content", content } };
			return Client.Execute(sql, parameters);
		}

		public void UpdatePracticeId(int id, int practiceId)
		{
			string sql = "UPDATE {PracticesPrefix}FullscriptEvents SET PracticeId = ?practiceId WHERE Id = ?id";
			var parameters = new Dictionary<string, object> { { "?practiceId", practiceId }, { "?id", id } };
			Client.Execute(sql, parameters);
		}

		public void UpdateAsProcessed(int id)
		{
			// Closes the row without the Error flag; closed rows become eligible for Delete once
			// old enough.
			string sql = "UPDATE {PracticesPrefix}FullscriptEvents SET Processed = 1, ProcessedDate = NOW() WHERE Id = ?id";
			var parameters = new Dictionary<string, object> { { "?id", id } };
			Client.Execute(sql, parameters);
		}

		public void UpdateAsError(int id, string errorMessage)
		{
			// Sets Processed as well as Error, so a failed row leaves every pending query and is
			// not retried.
			string sql = "UPDATE {PracticesPrefix}FullscriptEvents SET Processed = 1, ProcessedDate = NOW(), Error = 1, ErrorMessage = ?errorMessage  WHERE Id = ?id";
			var parameters = new Dictionary<string, object> { { "?id", id }, { "?errorMessage", errorMessage } };
			Client.Execute(sql, parameters);
		}

		public void Delete()
		{
			// Removes closed rows, successful or failed, whose CreatedDate is over 15 days old;
			// unprocessed rows are kept whatever their age.
			string sql = "DELETE FROM {PracticesPrefix}FullscriptEvents WHERE Processed = 1 AND CreatedDate < DATE_ADD(NOW(), INTERVAL -15 DAY)";
			Client.Execute(sql, null, 60 * 30);
		}

		public void UpdatePracticeId()
		{
			var events = GetPendingWithoutPracticeId();
			// Each row is handled on its own, so one bad payload does not stop the rest of the
			// loop.
			foreach (DataRow row in events.Rows)
			{
				int id = Convert.ToInt32(row["Id"]);
				string content = Convert.ToString(row["Content"]);

				try
				{
					// A payload without an event member makes the dynamic access below throw,
					// which the catch records as the row's error.
					dynamic contentObject = JsonConvert.DeserializeObject<ExpandoObject>(content);

					bool isValid = 
						contentObject.@event.type == "treatment_plan.created" || 
						contentObject.@event.type == "treatment_plan.updated" || 
						contentObject.@event.type == "treatment_plan.recommendation.updated" || 
						contentObject.@event.type == "order.placed";

					if (isValid)
					{
						string clinicId = Convert.ToString(contentObject.@event.clinic_id);
						List<int> matches = Client.FullscriptTokens.GetPracticeIdsByFullscriptClinicId(clinicId);

						// Exactly one practice must match; for example two practices sharing the
						// clinic id lead to the error branch.
						if (matches == null || matches.Count <= 0)
						{
							throw new Exception("Fullscript clinic " + clinicId + " not found");
						}
						else if (matches.Count > 1)
						{
							throw new Exception("Fullscript clinic " + clinicId + " matches with 2 or more practices");
						}
						else
						{
							// update with practice id found
							int practiceId = matches.First();
							// Processed stays 0, so the row now appears in
							// GetPendingWithPracticeId.
							UpdatePracticeId(id, practiceId);
						}
					}
					else
					{
						throw new Exception("Message not processed.");
					}
				}
				catch (Exception ex)
				{
					// Any exception, including bad JSON or an unsupported event type, stores its
					// message on the row.
					UpdateAsError(id, ex.Message);
				}
			}
		}
	}
}
