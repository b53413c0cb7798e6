/*
 * Records downloaded results of leads in NewLookNowLeadResults and lists them for display. Insert
 * stores a result with its source lead, file row, rendered date and clinical document.
 * ExistsByNewLookNowLeadResultId tells whether a result id is already stored.
 * GetByRangeForListview joins results to their lead, patient, clinical document and document type,
 * and can limit them by download date.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class NewLookNowLeadResults : DataAccessObject, INewLookNowLeadResults
    {
        /// <summary>
        /// DownloadedDate comes from the database clock through NOW(), not from a parameter.
        /// </summary>
        public int Insert(int nPnNewLookNowLeadId, int nPnNewLookNowLeadFileId, int nNewLookNowLeadResultId, DateTime dtNewLookNowRenderedDate, int nClinicalDocumentId)
        {
            string strCommand = @"INSERT INTO NewLookNowLeadResults (PnNewLookNowLeadId, PnNewLookNowLeadFileId, NewLookNowLeadResultId, NewLookNowRenderedDate, ClinicalDocumentId, DownloadedDate) 
                                    VALUES (?PnNewLookNowLeadId, ?PnNewLookNowLeadFileId, ?NewLookNowLeadResultId, ?NewLookNowRenderedDate, ?ClinicalDocumentId, NOW())";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "PnNewLookNowLeadId", nPnNewLookNowLeadId },
                { "PnNewLookNowLeadFileId", nPnNewLookNowLeadFileId },
                { "NewLookNowLeadResultId", nNewLookNowLeadResultId },
                { "NewLookNowRenderedDate", dtNewLookNowRenderedDate },
                { "ClinicalDocumentId", nClinicalDocumentId }
            };

            return Client.Execute(strCommand, parameters);
        }

        /// <summary>
        /// True when the select returns an Id above zero.
        /// </summary>
        public bool ExistsByNewLookNowLeadResultId(int nNewLookNowLeadResultId)
        {
            string strCommand = "SELECT Id FROM NewLookNowLeadResults WHERE NewLookNowLeadResultId = ?NewLookNowLeadResultId";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?NewLookNowLeadResultId", nNewLookNowLeadResultId }
            };

            return Client.GetValue<int>(strCommand, parameters) > 0;
        }

        /// <summary>
        /// Only rendered leads of patients whose DeletedUserId is 0 appear, and the inner joins
        /// drop a result whose document or document type row is missing. Tag1 to Tag4 carry the
        /// document description, the type's AutoPreview, the FileStorageId and the page count.
        /// </summary>
        public DataSet GetByRangeForListview(int nRange)
        {
            string strCommand = @"SELECT 
                            l.Id AS LeadId, 
                            r.Id AS ResultId, 
                            p.PatientId, 
                            p.Lastname, 
                            p.Firstname, 
                            p.Dob, 
                            l.CreatedDate, 
                            r.DownloadedDate AS ResultDownloadedDate, 
                            IFNULL(l.NewLookNowLeadId, '') AS NewLookNowLeadId, 
                            r.ClinicalDocumentId, 
                            IFNULL(cd.StickyNote, '') AS StickyNote,
                            cd.description AS Tag1,
                            dt.AutoPreview AS Tag2,
                            cd.FileStorageId AS Tag3,
                            cd.Pages AS Tag4
                        FROM NewLookNowLeadResults AS r 
                        INNER JOIN NewLookNowLeads AS l ON(r.PnNewLookNowLeadId = l.Id) 
                        INNER JOIN Patients AS p ON(l.PatientId = p.PatientId AND p.DeletedUserId = 0) 
                        INNER JOIN ClinicalDocuments AS cd ON(r.ClinicalDocumentId = cd.CDocumentId)
                        INNER JOIN DocumentTypes AS dt ON (cd.DocumentTypeId = dt.DocumentTypeId)
                        WHERE IFNULL(l.NewLookNowRendered, 0) = 1 ";

            int nDaysStart = 0;
            // nRange sets how many days back the window starts: 0, 1, 2 and 3 give 0, -7, -14 and
            // -28.
            switch (nRange)
            {
                case 0: // Today
                    nDaysStart = 0;
                    break;
                case 1: // Last Week
                    nDaysStart = -7;
                    break;
                case 2: // Last 2 Weeks
                    nDaysStart = -14;
                    break;
                case 3: // Last 4 Weeks
                    nDaysStart = -28;
                    break;
                default: // All
                    break;
            }

            // Range 4 adds no date filter. Otherwise the window runs from CURDATE() plus daysStart
            // up to CURDATE(), inclusive on the date part. So nRange 1 covers today and the seven
            // days before it, eight dates in all. The appended text relies on the trailing space
            // at the end of the WHERE clause.
            if(nRange != 4)
            {
                strCommand += "AND DATE(r.DownloadedDate) BETWEEN ADDDATE(CURDATE(), INTERVAL ?daysStart DAY) AND CURDATE()";
            }

            // ?daysStart is always passed, even when range 4 leaves it unused in the SQL.
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?daysStart", nDaysStart }
            };

            return Client.GetDataSet(strCommand, parameters);
        }
    }
}
