/*
 * Reads and writes a patient's hospitalization records in the clinicalhospitalizations table
 * through Client, which runs each statement with named ?-parameters supplied in a dictionary. The
 * per-patient reads skip rows whose deleteduserid is nonzero, while GetById looks a row up by id
 * alone. Insert, Update and Delete each write the row first, then log an audit entry for it, then
 * raise HL7 patient-update messages, in that order. UpdateExternalId and UpdateStartDate change
 * columns without the audit or HL7 steps.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
	/// <summary>
	/// Each method builds one SQL statement plus a dictionary whose keys match its ?-placeholders,
	/// and hands both to Client.
	/// </summary>
	public class ClinicalHospitalizations : DataAccessObject, IClinicalHospitalizations
	{
		public DataSet GetByPatientForListView(int nPatientId)
		{
			// A type of 'none indicated', in any letter case, is moved from the type column to the
			// reason column. For example, type 'None Indicated' with reason 'x' comes back as type
			// '' and reason 'None Indicated'. Other rows keep both values as stored. Rows with the
			// same start day list the higher id first.
			string query = @"SELECT CAST(chospitalizationid AS SIGNED) AS chospitalizationid, name, IF(LOWER(type)='none indicated', '', type) AS type, city, state, year(startdate), IF(LOWER(type)='none indicated', type, reason) As reason, comment
                            FROM clinicalhospitalizations
                            WHERE patientid = ?nPatientId
                                AND deleteduserid = 0
                            ORDER BY DATE(startdate) DESC, chospitalizationid DESC ";

			Dictionary<string, object> parameters = new Dictionary<string, object>
			{
				{ "?nPatientId", nPatientId }
			};

			return Client.GetDataSet(query, parameters, 30);
		}

		public DataSet GetByPatientForMenu(int nPatientId)
		{
			// Returns at most the 8 latest rows by start day. Each label joins the start year, a
			// spaced dash and the type.
			string query = @"SELECT CAST(CHospitalizationId AS SIGNED) as CHospitalizationId, CONCAT(YEAR(StartDate), ' - ', Type) AS Type 
                        FROM ClinicalHospitalizations 
                        WHERE PatientId=?nPatientId AND DeletedUserId=0 
                        ORDER BY DATE(startdate) DESC LIMIT 8; ";

			Dictionary<string, object> parameters = new Dictionary<string, object>
			{
				{ "?nPatientId", nPatientId }
			};

			return Client.GetDataSet(query, parameters, 30);
		}

		public DataSet GetByPatientId(int nPatientId, bool bOrderByDesc = true)
		{
			// The trailing space lets the optional ORDER BY clause be appended directly.
			string query = "SELECT * FROM ClinicalHospitalizations WHERE patientid = ?nPatientId AND deleteduserid = 0 ";

			// When false, no ORDER BY is added, so row order is left to the database.
			if (bOrderByDesc)
			{
				query += "ORDER BY DATE(startdate) DESC, chospitalizationid DESC";
			}

			Dictionary<string, object> parameters = new Dictionary<string, object>
			{
				{ "?nPatientId", nPatientId },
				{ "?bOrderByDesc", bOrderByDesc }
			};

			return Client.GetDataSet(query, parameters, 30);
		}

		public DataRow GetById(int nHospitalizationId)
		{
			// No deleteduserid filter is applied here, so a soft-deleted row is still returned by
			// its id.
			string query = "SELECT * FROM clinicalhospitalizations WHERE chospitalizationid=?nHospitalizationId LIMIT 1 ";

			Dictionary<string, object> parameters = new Dictionary<string, object>
			{
				{ "?nHospitalizationId", nHospitalizationId },
			};

			return Client.GetDataRow(query, parameters);
		}

		public int GetLastIdByPatientId(int nPatientId)
		{
			// Picks the non-deleted row with the latest start day. Unlike the list queries, it has
			// no id tiebreak among rows on the same day.
			string query = @"SELECT CHospitalizationId FROM ClinicalHospitalizations 
                                WHERE PatientId=?nPatientId AND DeletedUserId=0
                                ORDER BY DATE(startdate) DESC LIMIT 1";

			Dictionary<string, object> parameters = new Dictionary<string, object>
			{
				{ "?nPatientId", nPatientId }
			};

			return Client.GetValue<int>(query, parameters);
		}

		/// <summary>
		/// Writes the row, then records an ActionAdd audit entry against the value Execute returns,
		/// then raises the HL7 messages. That same value is returned to the caller.
		/// </summary>
		public int Insert(int nPatientId, string strType, bool bMultiCare, string strName, string strAddress, string strCity, string strState, string strZipCode, string strOther, string strPhone, string strFax, DateTime dtStart, DateTime dtEnd, string strReason, string strComment)
		{
			string query = "INSERT INTO clinicalhospitalizations (patientid, type, multisitecare, name, address, city, state, zipcode, other, phone, fax, startdate, enddate, reason, comment) VALUES(?nPatientId, ?strType, ?bMultiCare, ?strName, ?strAddress, ?strCity, ?strState, ?strZipCode, ?strOther, ?strPhone, ?strFax, ?dtStart, ?dtEnd, ?strReason, ?strComment)";

			Dictionary<string, object> parameters = new Dictionary<string, object>
			{
				{ "?nPatientId", nPatientId },
				{ "?strType", strType },
				{ "?bMultiCare", bMultiCare },
				{ "?strName", strName },
				{ "?strAddress", strAddress },
				{ "?strCity", strCity },
				{ "?strState", strState },
				{ "?strZipCode", strZipCode },
				{ "?strOther", strOther },
				{ "?strPhone", strPhone },
				{ "?strFax", strFax },
				{ "?dtStart", dtStart },
				{ "?dtEnd", dtEnd },
				{ "?strReason", strReason },
				{ "?strComment", strComment },
				{ "?nUserId", Client.LoggedUserId }
			};

			// This value identifies the new row in the audit entry and is the method's result.
			int nLastId = Client.Execute(query, parameters);

			/* Audit trail */
			Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalHospitalizations, nLastId, (int)Actions.ActionAdd);

			/* Create messages for HL7 patient updates. This MUST be the last method to call so the CreateADTMessagesForMyJaltaLio method can do its work. */
			Client.HL7Messages.CreateADTMessagesForMyJaltaLio(nPatientId);

			return nLastId;
		}

		public void Update(int nPatientId, string strType, bool bMultiCare, string strName, string strAddress, string strCity, string strState, string strZipCode, string strOther, string strPhone, string strFax, DateTime dtStart, DateTime dtEnd, string strReason, string strComment, int nHospitalizationId)
		{
			// Matching on both the hospitalization id and the patient id means an id belonging to
			// another patient updates no row. The patientid column itself is never changed.
			string query = "UPDATE clinicalhospitalizations SET type=?strType, multisitecare=?bMultiCare, name=?strName, address=?strAddress, city=?strCity, state=?strState, zipcode=?strZipCode, other=?strOther, phone=?strPhone, fax=?strFax, startdate=?dtStart, enddate=?dtEnd, reason=?strReason, comment=?strComment WHERE chospitalizationid=?nHospitalizationId AND patientid=?nPatientId";

			Dictionary<string, object> parameters = new Dictionary<string, object>
			{
				{ "?nHospitalizationId", nHospitalizationId },
				{ "?nPatientId", nPatientId },
				{ "?strType", strType },
				{ "?bMultiCare", bMultiCare },
				{ "?strName", strName },
				{ "?strAddress", strAddress },
				{ "?strCity", strCity },
				{ "?strState", strState },
				{ "?strZipCode", strZipCode },
				{ "?strOther", strOther },
				{ "?strPhone", strPhone },
				{ "?strFax", strFax },
				{ "?dtStart", dtStart },
				{ "?dtEnd", dtEnd },
				{ "?strReason", strReason },
				{ "?strComment", strComment }
			};

			// The audit and HL7 steps below run whether or not the WHERE clause matched a row.
			Client.Execute(query, parameters);

			/* Audit trail */
			Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalHospitalizations, nHospitalizationId, (int)Actions.ActionEdit);

			/* Create messages for HL7 patient updates. This MUST be the last method to call so the CreateADTMessagesForMyJaltaLio method can do its work. */
			Client.HL7Messages.CreateADTMessagesForMyJaltaLio(nPatientId);
		}

		public void UpdateExternalId(int nHospitalizationId, int nExternalId)
		{
			// Sets only ExternalId and writes no audit entry or HL7 message.
			string query = "UPDATE ClinicalHospitalizations SET ExternalId = ?nExternalId WHERE CHospitalizationId = ?nHospitalizationId";

			Dictionary<string, object> parameters = new Dictionary<string, object>
			{
				{ "?nHospitalizationId", nHospitalizationId },
				{ "?nExternalId", nExternalId }
			};

			Client.Execute(query, parameters);
		}

		public void UpdateStartDate(int nHospitalizationId, DateTime dtStartDate)
		{
			// The same value is written to both startdate and enddate, so the record becomes a
			// single-day stay.
			string query = "UPDATE clinicalhospitalizations SET startdate=?dtStartDate, enddate=?dtStartDate WHERE chospitalizationid=?nHospitalizationId;";

			Dictionary<string, object> parameters = new Dictionary<string, object>
			{
				{ "?nHospitalizationId", nHospitalizationId },
				{ "?dtStartDate", dtStartDate }
			};

			Client.Execute(query, parameters);
		}

		public void Delete(int nPatientId, int nHospitalizationId)
		{
			// Soft delete: the row stays in the table and is stamped with the logged-in user's id
			// and the current time. Because the per-patient reads require deleteduserid = 0, the
			// row drops out of them.
			string query = "UPDATE clinicalhospitalizations SET deleteduserid = ?nUserId, deleteddate = NOW() WHERE chospitalizationid = ?nHospitalizationId AND patientid = ?nPatientId";

			Dictionary<string, object> parameters = new Dictionary<string, object>
			{
				{ "?nPatientId", nPatientId },
				{ "?nHospitalizationId", nHospitalizationId },
				{ "?nUserId", Client.LoggedUserId }
			};

			// As in Update, the audit and HL7 steps run even if no row matched both ids.
			Client.Execute(query, parameters);

			/* Audit trail */
			Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalHospitalizations, nHospitalizationId, (int)Actions.ActionDelete);

			/* Create messages for HL7 patient updates. This MUST be the last method to call so the CreateADTMessagesForMyJaltaLio method can do its work. */
			Client.HL7Messages.CreateADTMessagesForMyJaltaLio(nPatientId);
		}

	}
}
