/*
 * Stores facial treatment entries per patient in ClinicalFacials and reads them back as list,
 * menu, full and single-row results. A row counts as live while DeletedUserId is 0. Delete only
 * stamps the deleting user and time on the row, and every read except GetById filters those rows
 * out. Insert, Update and Delete each record the change through Client.ClinicalAuditTrail after
 * their SQL runs. Insert and Delete store Client.LoggedUserId as the acting user.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class ClinicalFacials : DataAccessObject, IClinicalFacials
    {
        /// <summary>
        /// Dates are rendered as mm/dd/yyyy text in SQL. Sorting on DATE(EntryDate) drops the time
        /// of day, so two facials on the same day fall back to cfacialid descending.
        /// </summary>
        public DataSet GetByPatientForListView(int nPatientId)
        {
            string strQuery = @"SELECT cfacialid,
                                DATE_FORMAT(entrydate,'%m/%d/%Y') as entrydate,
                                facialtype,
                                skintype,
                                modalities,
                                extractions,
                                products,
                                comments
                            FROM ClinicalFacials
                            WHERE PatientId=?patientid 
                            AND DeletedUserId=0
                            ORDER BY DATE(EntryDate) DESC, cfacialid DESC;";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?patientid", nPatientId}
            };

            return Client.GetDataSet(strQuery, parameters, 30, null, null, "Facials");
        }

        public DataSet GetByPatientForMenu(int nPatientId)
        {
            // Each label is the entry date in mm/dd/yyyy, then ' - ', then the facial type. Only
            // the six live entries with the newest EntryDate are returned.
            string strQuery = "SELECT cfacialid, CONCAT(DATE_FORMAT(entrydate,'%m/%d/%Y'), ' - ',facialtype) AS label FROM ClinicalFacials WHERE PatientId=?patientid AND DeletedUserId=0 ORDER BY EntryDate Desc LIMIT 6";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?patientid", nPatientId}
            };

            return Client.GetDataSet(strQuery, parameters);
        }

        public DataSet GetByPatientId(int nPatientId)
        {
            string strQuery = "SELECT * FROM ClinicalFacials WHERE PatientId=?patientid AND DeletedUserId=0 ORDER BY EntryDate Desc";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?patientid", nPatientId}
            };

            return Client.GetDataSet(strQuery, parameters);
        }

        /// <summary>
        /// There is no DeletedUserId filter here, so a soft-deleted facial can still be fetched by
        /// its id.
        /// </summary>
        public DataRow GetById(int nCFacialID)
        {
            string strQuery = "SELECT * FROM ClinicalFacials WHERE CFacialID=?cfacialid";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?cfacialid", nCFacialID}
            };

            return Client.GetDataRow(strQuery, parameters);
        }

        /// <summary>
        /// Takes the CFacialId of the live entry with the latest EntryDate. Entries sharing that
        /// exact EntryDate have no tie-break, so which of their ids comes back is left to the
        /// database.
        /// </summary>
        public int GetLastIdByPatientId(int nPatientId)
        {
            string strQuery = "SELECT CFacialId FROM ClinicalFacials WHERE PatientId=?patientid AND DeletedUserId=0 ORDER BY EntryDate Desc LIMIT 1";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?patientid", nPatientId}
            };

            return Client.GetValue<int>(strQuery, parameters);
        }

        public int Insert(int nPatientId, DateTime dtEntry, string strFacialType, string strSkinType, string strModalities, string strExtractions, string strProducts, string strComments)
        {
            string strQuery = "INSERT INTO ClinicalFacials (PatientId, EntryDate, FacialType, SkinType, Modalities, Extractions, Products, Comments, UserID) VALUES (?patientid,?entrydt,?facialtype,?skintype,?modalities,?extractions,?products,?comments,?userid)";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?patientid", nPatientId},
                {"?entrydt", dtEntry},
                {"?facialtype", strFacialType},
                {"?skintype", strSkinType},
                {"?modalities", strModalities},
                {"?extractions", strExtractions},
                {"?products", strProducts},
                {"?comments", strComments},
                {"?userid", Client.LoggedUserId}
            };

            // The int returned by Execute is treated as the new row's id: it is written to the
            // audit trail and also returned to the caller.
            int nCFacialID = Client.Execute(strQuery, parameters);

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalFacials, nCFacialID, (int)Actions.ActionAdd, "");

            return nCFacialID;
        }
        
        /// <summary>
        /// nPatientId is not written to the row and is used only for the audit entry. The WHERE
        /// clause matches on CFacialID alone and does not check whether the row is live.
        /// </summary>
        public void Update(int nPatientId, int nCFacialID, DateTime dtEntry, string strFacialType, string strSkinType, string strModalities, string strExtractions, string strProducts, string strComments)
        {
            string strQuery = "UPDATE ClinicalFacials SET EntryDate=?entrydt, FacialType=?facialtype, SkinType=?skintype, Modalities=?modalities, Extractions=?extractions, Products=?products, Comments=?comments WHERE CFacialID=?cfacialid";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?entrydt", dtEntry},
                {"?facialtype", strFacialType},
                {"?skintype", strSkinType},
                {"?modalities", strModalities},
                {"?extractions", strExtractions},
                {"?products", strProducts},
                {"?comments", strComments},
                {"?cfacialid", nCFacialID}
            };

            Client.Execute(strQuery, parameters);

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalFacials, nCFacialID, (int)Actions.ActionEdit,"");
        }
            
        public void Delete(int nPatientId, int nCFacialID)
        {
            // This is a soft delete: the row stays, and setting DeletedUserId to the logged user's
            // id hides it from the patient queries above. There is no live-row check, so a second
            // call overwrites the earlier user and date and logs another delete.
            string strQuery = "UPDATE ClinicalFacials SET DeletedUserId = ?userid, DeletedDate = NOW() WHERE CFacialID = ?cfacialid";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?userid", Client.LoggedUserId},
                {"?cfacialid", nCFacialID}
            };

            Client.Execute(strQuery, parameters);

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalFacials, nCFacialID, (int)Actions.ActionDelete, "");
        }
    }
}
