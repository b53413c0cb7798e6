/*
 * Saves one outgoing release of patient records: a history row stamped with the logged user and
 * the database time, then its CCR row, one row per released document or page, and optionally an
 * audit entry. The id from the first insert keys every child row. A second method lists a
 * patient's releases for display.
 */
using JaltaLio.DataAccess.Database.Common;
using JaltaLio.Log;
using JaltaLio.Tracing;
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class ReleaseHistory : DataAccessObject, IReleaseHistory
    {
        /// <summary>
        /// dtDocuments must be non-null and have DocumentId and DocumentPageId columns that
        /// Convert.ToInt32 can read; DBNull or non-numeric values throw.
        /// </summary>
        public int Insert(int nPatientId, string strReleaseMethod, string strName, string strEmail, string strPhone, string strFax, string strOrganization, string strAddress, int nProviderId, string strCCR, DataTable dtDocuments, bool bInsertClinicalAuditTrail = false)
        {
            string strSQL =
                "INSERT INTO ReleaseHistory (PatientId, UserId, ReleaseMethod, ReleaseDate, RecipientName, RecipientEmail, RecipientPhone, RecipientFax, RecipientOrganization, RecipientAddress, ProviderId) VALUES (?patientid,?userid,?method,NOW(),?name,?email,?phone,?fax,?organization,?address,?providerid)";

            var args = new Dictionary<string, object>()
            {
                {"?patientid", nPatientId},
                {"?userid", this.Client.LoggedUserId},
                {"?method", strReleaseMethod},
                {"?name", strName},
                {"?email", strEmail},
                {"?phone", strPhone},
                {"?fax", strFax},
                {"?organization", strOrganization},
                {"?address", strAddress},
                {"?providerid", nProviderId}
            };

            // The int Execute returns is used as the new ReleaseHistoryId, so the child inserts
            // below must run after this one.
            int nReleaseHistoryId = Client.Execute(strSQL, args);

            // One CCR row is written per release even when strCCR is empty or null.
            Client.ReleaseCCRs.Insert(nReleaseHistoryId, nPatientId, strCCR);

            foreach(DataRow rwDocument in dtDocuments.Rows) //For the moment the only release is ClinicalDocuments
            {
                Client.ReleaseDocuments.Insert(nReleaseHistoryId, Convert.ToInt32(rwDocument["DocumentId"]), Convert.ToInt32(rwDocument["DocumentPageId"]));
            }

            if(bInsertClinicalAuditTrail)
            {
                // Collects DocumentId from every row, duplicates included, so a document released
                // as two pages is listed twice; one call logs all of them as views of the clinical
                // documents table.
                List<int> documentIds = new List<int>();

                foreach (DataRow rwDocument in dtDocuments.Rows)
                {
                    documentIds.Add(Convert.ToInt32(rwDocument["DocumentId"]));
                }

                Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalDocuments, documentIds, (int)Actions.ActionView);
            }

            return nReleaseHistoryId;
        }

        /// <summary>
        /// Lists releases newest first, then by recipient; ReleaseDate comes back as month/day/year
        /// text with a 12-hour time. PatientFullName holds the name of the user who recorded the
        /// release, taken from the Users join on UserId, and the inner join drops releases whose
        /// user row is missing.
        /// </summary>
        public DataSet GetByPatientForListView(int nPatientId)
        {
            string strSQL = @"
                SELECT 
	                ReleaseHistory.ReleaseHistoryId, 
	                DATE_FORMAT(ReleaseHistory.ReleaseDate, '%m/%d/%Y %r') AS ReleaseDate, 
	                concat(Users.FirstName, ' ', Users.LastName) as PatientFullName, 
	                ReleaseHistory.ReleaseMethod, 
	                ReleaseHistory.RecipientName, 
	                ReleaseHistory.RecipientEmail, 
	                ReleaseHistory.RecipientFax, 
	                ReleaseHistory.RecipientPhone 
                FROM ReleaseHistory
                INNER JOIN Users ON Users.UserId=ReleaseHistory.UserId 
                WHERE ReleaseHistory.PatientId=?patientid 
                ORDER BY ReleaseHistory.ReleaseDate DESC, RecipientName";

            var args = new Dictionary<string, object>()
            {
                {"?patientid", nPatientId }
            };

            return Client.GetDataSet(strSQL, args);
        }
    }
}
