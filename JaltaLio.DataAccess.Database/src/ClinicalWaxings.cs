/*
 * Reads and writes a patient's waxing notes in the ClinicalWaxings table through the inherited
 * Client; each note holds an entry date, areas of focus and comments. Patient queries skip
 * soft-deleted rows by requiring DeletedUserId to be 0. Insert, Update and Delete each record an
 * audit-trail entry after their write.
 */
using System;
using System.Collections.Generic;
using System.Data;
namespace JaltaLio.DataAccess.Database
{
    public class ClinicalWaxings : DataAccessObject, IClinicalWaxings
    {
        /// <summary>
        /// Sorts on the calendar date first, ignoring the time of day, and then on the id
        /// descending, so same-day entries come newest id first. Dates come back as month/day/year
        /// text.
        /// </summary>
        public DataSet GetByPatientForListView(int nPatientId)
        {
            string strSelect = @"SELECT cwaxingid,
                                DATE_FORMAT(entrydate,'%m/%d/%Y') as entrydate,
                                areasoffocus,
                                comments
                            FROM ClinicalWaxings 
                            WHERE PatientId=?patientid 
                            AND DeletedUserId=0 
                            ORDER BY DATE(EntryDate) DESC, cwaxingid DESC";

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("?patientid", nPatientId);

            return Client.GetDataSet(strSelect, parameters, 30, null, null, "Waxings");
        }
        /// <summary>
        /// Returns at most the six newest entries, ordered by full entry date and time, with the
        /// date formatted as in the list view.
        /// </summary>
        public DataSet GetByPatientForMenu(int nPatientId)
        {
            string strSelect = "SELECT cwaxingid, areasoffocus, DATE_FORMAT(entrydate,'%m/%d/%Y') as entrydate  FROM ClinicalWaxings WHERE PatientId=?patientid AND DeletedUserId=0 ORDER BY ClinicalWaxings.EntryDate Desc LIMIT 6";

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("?patientid", nPatientId);

            return Client.GetDataSet(strSelect, parameters);
        }
        public DataRow GetById(int nCWaxingID)
        {
            string strSelect = "SELECT * FROM ClinicalWaxings WHERE CWaxingID=?cwaxingid";

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("?cwaxingid", nCWaxingID);

            return Client.GetDataRow(strSelect, parameters);
        }

        /// <summary>
        /// Returns the id of the newest non-deleted entry by EntryDate. When several entries share
        /// that exact EntryDate, the database decides which one comes back.
        /// </summary>
        public int GetLastIdByPatientId(int nPatientId)
        {
            string strSelect = "SELECT CWaxingId FROM ClinicalWaxings WHERE PatientId=?patientid AND DeletedUserId=0 ORDER BY EntryDate Desc LIMIT 1";

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("?patientid", nPatientId);

            return Client.GetValue<int>(strSelect, parameters);
        }

        public int Insert(int nPatientId, DateTime dtEntry, string strAreasOfFocus, string strComments)
        {
            string queryText = "INSERT INTO ClinicalWaxings (PatientId, EntryDate, AreasOfFocus, Comments, UserID) VALUES (?patientid,?entrydt,?areasoffocus,?comments,?userid)";

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("?patientid", nPatientId);
            parameters.Add("?entrydt", dtEntry);
            parameters.Add("?areasoffocus", strAreasOfFocus);
            parameters.Add("?comments", strComments);
            parameters.Add("?userid", Client.LoggedUserId);

            // The value Execute returns is given back to the caller and is also logged as the
            // record id in the audit trail. The creator is Client.LoggedUserId.
            int results = Client.Execute(queryText, parameters);

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalWaxings, results, (int)Actions.ActionAdd, "");

            return results;
        }
        /// <summary>
        /// Rewrites the date, areas of focus and comments of the matched entry. nPatientId only
        /// identifies the patient in the audit entry.
        /// </summary>
        public void Update(int nPatientId, int nCWaxingID, DateTime dtEntry, string strAreasOfFocus, string strComments)
        {
            string queryText = "UPDATE ClinicalWaxings SET EntryDate=?entrydt, AreasOfFocus=?areasoffocus, Comments=?comments WHERE CWaxingID=?cwaxingid";

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("?entrydt", dtEntry);
            parameters.Add("?areasoffocus", strAreasOfFocus);
            parameters.Add("?comments", strComments);
            parameters.Add("?cwaxingid", nCWaxingID);

            Client.Execute(queryText, parameters);

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalWaxings, nCWaxingID, (int)Actions.ActionEdit, "");
        }
        /// <summary>
        /// Performs a soft delete that stamps the current user and the database time. This hides
        /// the row from the patient queries above, while GetById still returns it.
        /// </summary>
        public void Delete(int nPatientId, int nCWaxingID)
        {
            string queryText = "UPDATE ClinicalWaxings SET DeletedUserId = ?userid, DeletedDate = NOW() WHERE CWaxingID = ?cwaxingid";

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("?userid", Client.LoggedUserId);
            parameters.Add("?cwaxingid", nCWaxingID);

            Client.Execute(queryText, parameters);

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalWaxings, nCWaxingID, (int)Actions.ActionDelete, "");
        }
    }
}
