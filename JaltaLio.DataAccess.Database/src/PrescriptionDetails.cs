/*
 * Stores and reads prescription detail rows, each tied to a PrescriptionId. Insert writes a full
 * row. One Update overload sets status, destination, archive, schedule level 2 and leaflet fields.
 * The other sets the response fields, both by PrescriptionDetailId. UpdateProvider renames a
 * provider across all rows. The reads return rows or an id for one prescription id, selected
 * columns for a list of ids, and the distinct names of medications that have been prescribed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess.Database 
{
	public class PrescriptionDetails : DataAccessObject, IPrescriptionDetails 
	{
		/// <summary>
		/// Matching is on the provider's name text, not an id, so every row with the old name is
		/// changed whatever its ProviderId.
		/// </summary>
		public void UpdateProvider(string strNewProvider, string strOldProvider)
		{
			string strSQL = "UPDATE PrescriptionDetails SET Provider = ?newname where Provider = ?oldname;";
			Dictionary<string, object> p = new Dictionary<string, object>();
			p.Add("?newname", strNewProvider);
			p.Add("?oldname", strOldProvider);
			Client.Execute(strSQL, p);
		}

		public int Insert(int nPrescriptionId, int nProviderId, string strProvider, int nUserId, int nLocationId, string strLocation, string strPharmacyGuid, int nDrugId, string strMedName, string strDispense, string strSchedulelevel, string strInstructions, string strRefills, string strStatus, string strDestination, string strArchive, string strPrescriptionGuid, int nCMedicationId, string strScheduleLevel2, string strPrintLeaflet)
		{
			string strSQL = "INSERT INTO PrescriptionDetails " +
				"(PrescriptionId, ProviderId, Provider, UserId, ServiceFacilityId, Location, PharmacyGuid, DrugId, MedName, Dispense, Schedulelevel, Instructions, Refills, Status, Destination, Archive, PrescriptionGuid, CMedicationId, ScheduleLevel2, PrintLeaflet) " +
				"VALUES " +
				"(?PrescriptionId, ?ProviderId, ?Provider, ?UserId, ?ServiceFacilityId, ?Location, ?PharmacyGuid, ?DrugId, ?MedName, ?Dispense, ?Schedulelevel, ?Instructions, ?Refills, ?Status, ?Destination, ?Archive, ?PrescriptionGuid, ?CMedicationId, ?ScheduleLevel2, ?PrintLeaflet);";
			Dictionary<string, object> p = new Dictionary<string, object>();
			p.Add("?PrescriptionId", nPrescriptionId);
			p.Add("?ProviderId", nProviderId);
			p.Add("?Provider", strProvider);
			p.Add("?UserId", nUserId);
			// nLocationId is stored in the ServiceFacilityId column, while strLocation goes into
			// Location as text.
			p.Add("?ServiceFacilityId", nLocationId);
			p.Add("?Location", strLocation);
			p.Add("?PharmacyGuid", strPharmacyGuid);
			p.Add("?DrugId", nDrugId);
			p.Add("?MedName", strMedName);
			p.Add("?Dispense", strDispense);
			p.Add("?Schedulelevel", strSchedulelevel);
			p.Add("?Instructions", strInstructions);
			p.Add("?Refills", strRefills);
			p.Add("?Status", strStatus);
			p.Add("?Destination", strDestination);
			p.Add("?Archive", strArchive);
			p.Add("?PrescriptionGuid", strPrescriptionGuid);
            p.Add("?CMedicationId", nCMedicationId);
            p.Add("?ScheduleLevel2", strScheduleLevel2);
            p.Add("?PrintLeaflet", strPrintLeaflet);
			
			// Returns the integer from Client.Execute for the insert unchanged.
			return Client.Execute(strSQL, p);
		}

		public void Update(int nPrescriptionDetailId, string strStatus, string strDestination, string strArchive, string strScheduleLevel2, string strPrintLeaflet)
		{
			string strSQL = "UPDATE PrescriptionDetails SET Status = ?Status, Destination = ?Destination, Archive = ?Archive, ScheduleLevel2 = ?ScheduleLevel2, PrintLeaflet = ?PrintLeaflet WHERE PrescriptionDetailId = ?PrescriptionDetailId;";
			Dictionary<string, object> p = new Dictionary<string, object>();
			p.Add("?Status", strStatus);
			p.Add("?Destination", strDestination);
			p.Add("?Archive", strArchive);
			p.Add("?ScheduleLevel2", strScheduleLevel2);
			p.Add("?PrintLeaflet", strPrintLeaflet);
			p.Add("?PrescriptionDetailId", nPrescriptionDetailId);
			Client.Execute(strSQL, p);
		}

        /// <summary>
        /// strSentStatus is written to the same Status column that the other Update overload sets,
        /// so whichever call runs last decides Status.
        /// </summary>
        public void Update(int nPrescriptionDetailId, string strResponseCode, string strResponseFreeText, string strSentStatus, string strSentStatusMessage)
        {
            string strSQL = @"UPDATE PrescriptionDetails 
	SET ResponseCode = ?ResponseCode, ResponseFreeText = ?ResponseFreeText, Status = ?Status, SentStatusMessage = ?SentStatusMessage
    WHERE PrescriptionDetailId = ?PrescriptionDetailId;";
            Dictionary<string, object> p = new Dictionary<string, object>();
            p.Add("?ResponseCode", strResponseCode);
            p.Add("?ResponseFreeText", strResponseFreeText);
            p.Add("?Status", strSentStatus);
            p.Add("?SentStatusMessage", strSentStatusMessage);
            p.Add("?PrescriptionDetailId", nPrescriptionDetailId);
            Client.Execute(strSQL, p);
        }

		public int GetIdByPrescriptionId(int nPrescriptionId)
		{
			string strSQL = "SELECT PrescriptionDetailId FROM PrescriptionDetails WHERE PrescriptionId = ?PrescriptionId;";
			Dictionary<string, object> p = new Dictionary<string, object>();
			p.Add("?PrescriptionId", nPrescriptionId);
			// Only PrescriptionDetailId is read, although several detail rows may share one
			// PrescriptionId, as GetByPrescriptionId shows by returning them all.
			return Client.GetValue<int>(strSQL, p);
		}

		public DataSet GetByPrescriptionId(int nPrescriptionId)
		{
			string strSQL = "SELECT * FROM PrescriptionDetails WHERE PrescriptionId = ?prescriptionid;";
			Dictionary<string, object> p = new Dictionary<string, object>();
			p.Add("?prescriptionid", nPrescriptionId);
			return Client.GetDataSet(strSQL, p);
		}

        public DataSet GetByPrescriptionIds(List<int> lstPrescriptionIds)
        {
            // When the list is empty, a 0 is added so the query always gets at least one id. The
            // caller's list itself is changed. Example: an empty list becomes [0] and matches only
            // detail rows with PrescriptionId 0.
            if (lstPrescriptionIds.Count <= 0) lstPrescriptionIds.Add(0);
			// The whole list is bound to the single ??PrescriptionId parameter, and only the
			// listed columns come back.
			string strSQL = "SELECT PrescriptionId, medname, dispense, refills, instructions, dosagetimeunits, dosagetimetype, ExpirationDate, NdcNumber, ScheduleLevel FROM PrescriptionDetails WHERE PrescriptionId = ??PrescriptionId";
            var p = new Dictionary<string, object>
            {
                { "??PrescriptionId", lstPrescriptionIds }
            };
            // The result table is named PrescriptionDetails so callers can find it by that name.
            return Client.GetDataSet(strSQL, p, tableNames: "PrescriptionDetails");
        }

		public DataSet GetPrescribedMedications()
		{
			// Each distinct MedName from rows with DeletedUserId = 0 comes back paired with a
			// constant id of 0.
			string strSQL = @"SELECT 0 AS id, mednames.medname
                            FROM (SELECT DISTINCT(MedName) AS MedName FROM prescriptiondetails WHERE DeletedUserId = 0 ORDER BY MedName) mednames;";

			return Client.GetDataSet(strSQL, null);
		}
	}
}
