/*
 * Routes a patient's handout records through the inherited Client, building a named-parameter
 * dictionary for each call and pairing it with a "PatientHandouts" route and a verb string. Lists
 * come back as a DataSet looked up by patient, and single records come back as a DataRow looked up
 * by nHandoutID. Insert differs from the other writers: it calls GetDataRow with POST, so the
 * caller receives a row rather than a plain id.
 */
namespace JaltaLio.DataAccess.Web
{
	using JaltaLio.DataAccess;
	using System;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;
	using System.Data;

	public class PatientHandouts : DataAccessObject, IPatientHandouts, IDataAccessObject
	{
		public DataSet GetByPatientForListView(int nPatientId)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>
			{
				{ "nPatientId", nPatientId }
			};
			return this.Client.GetDataSet("PatientHandouts/GetByPatientForListView", "GET", dictionary);
		}

		public DataRow GetById(int nHandoutID)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			// Adding the one entry with Add builds the same single-key dictionary that the
			// collection initializers elsewhere produce.
			dictionary.Add("nHandoutID", nHandoutID);
			return this.Client.GetDataRow("PatientHandouts", "GET", dictionary);
		}

		public DataRow Insert(int nPatientId, DateTime dtEntry, int nDocumentTemplateId, string strDocType, string strTabName, string strDescription, DateTime dtCreated, DateTime dtDocument, bool bInsertTabName)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>
			{
				{ "nPatientId", nPatientId },
				{ "dtEntry", dtEntry },
				{ "nDocumentTemplateId", nDocumentTemplateId },
				{ "strDocType", strDocType },
				{ "strTabName", strTabName },
				{ "strDescription", strDescription },
				{ "dtCreated", dtCreated },
				{ "dtDocument", dtDocument },
				{ "bInsertTabName", bInsertTabName }
			};
			// Using GetDataRow with POST means the caller gets back a DataRow from the write
			// rather than an int, so callers read any new id out of that row.
			return this.Client.GetDataRow("PatientHandouts", "POST", dictionary);
		}

		public void Update(int nPatientId, int nHandoutID, DateTime dtEntry, int nProductId)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>
			{
				{ "nPatientId", nPatientId },
				{ "dtEntry", dtEntry },
				{ "nProductId", nProductId },
				{ "nHandoutID", nHandoutID }
			};
			this.Client.Execute("PatientHandouts", "PUT", dictionary, 0);
		}

		/// <summary>
		/// Uses its own sub-route and sends only the handout id and nClinicalDocumentId, none of
		/// the keys that Update sends.
		/// </summary>
		public void UpdateClinicalDocument(int nHandoutID, int nClinicalDocumentId)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>
			{
				{ "nClinicalDocumentId", nClinicalDocumentId },
				{ "nHandoutID", nHandoutID }
			};
			this.Client.Execute("PatientHandouts/UpdateClinicalDocument", "PUT", dictionary, 0);
		}

		/// <summary>
		/// Sends nPatientId together with nHandoutID, whereas GetById sends the handout id alone.
		/// </summary>
		public void Delete(int nPatientId, int nHandoutID)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>
			{
				{ "nPatientId", nPatientId },
				{ "nHandoutID", nHandoutID }
			};
			this.Client.Execute("PatientHandouts", "DELETE", dictionary, 0);
		}
	}
}
