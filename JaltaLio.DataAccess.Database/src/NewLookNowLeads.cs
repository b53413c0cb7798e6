/*
 * Tracks a lead through its lifecycle in NewLookNowLeads. Insert creates a lead for a patient with
 * CreatedDate from NOW(), and updateNewLookNowLeadNewLookNowFields stores the identifiers and
 * order URL for it. UpdateAsResultsDownloaded or UpdateAsResultNotReceived then closes the lead as
 * rendered or as not received. GetNotFiledForListview lists leads that are still open, while
 * GetById and GetPatientIdById read single leads.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class NewLookNowLeads : DataAccessObject, INewLookNowLeads
    {
        public int Insert(int nPatientId)
        {
            string strCommand = "INSERT INTO NewLookNowLeads (PatientId, CreatedDate) VALUES (?PatientId, NOW())";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?PatientId", nPatientId }
            };

            return Client.Execute(strCommand, parameters);
        }

        /// <summary>
        /// All four fields are overwritten together, keyed by the local Id.
        /// </summary>
        public void updateNewLookNowLeadNewLookNowFields(int nId, int nPrinoRixCloudLeadsId, string strNewLookNowLeadId, string strNewlookNowNodeId, string strNewLookNowCompleteLeadOrderUrl)
        {
            string strCommand = "UPDATE NewLookNowLeads SET PrinoRixCloudLeadsId = ?PrinoRixCloudLeadsId, NewLookNowLeadId = ?NewLookNowLeadId, NewlookNowNodeId = ?NewlookNowNodeId, NewLookNowCompleteLeadOrderUrl = ?NewLookNowCompleteLeadOrderUrl WHERE Id = ?Id";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?PrinoRixCloudLeadsId", nPrinoRixCloudLeadsId },
                { "?NewLookNowLeadId", strNewLookNowLeadId },
                { "?NewlookNowNodeId", strNewlookNowNodeId },
                { "?NewLookNowCompleteLeadOrderUrl", strNewLookNowCompleteLeadOrderUrl },
                { "?Id", nId }
            };

            Client.Execute(strCommand, parameters);
        }

        /// <summary>
        /// Setting NewLookNowRendered moves the lead out of the unfiled list and makes its results
        /// eligible for NewLookNowLeadResults.GetByRangeForListview. ResultsDownloadedDate comes
        /// from the database clock.
        /// </summary>
        public void UpdateAsResultsDownloaded(int nId, DateTime dtNewLookNowRenderedDate)
        {
            string strCommand = "UPDATE NewLookNowLeads SET NewLookNowRendered = ?NewLookNowRendered, NewLookNowRenderedDate = ?NewLookNowRenderedDate, ResultsDownloadedDate = NOW() WHERE Id = ?Id";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?NewLookNowRendered", true },
                { "?NewLookNowRenderedDate", dtNewLookNowRenderedDate },
                { "?Id", nId }
            };

            Client.Execute(strCommand, parameters);
        }

        /// <summary>
        /// Setting ResultNotReceived also removes the lead from the unfiled list; its date comes
        /// from NOW().
        /// </summary>
        public void UpdateAsResultNotReceived(int nId)
        {
            string strCommand = "UPDATE NewLookNowLeads SET ResultNotReceived = ?ResultNotReceived, ResultNotReceivedDate = NOW() WHERE Id = ?Id";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?ResultNotReceived", true },
                { "?Id", nId }
            };

            Client.Execute(strCommand, parameters);
        }

        public DataRow GetById(int nId)
        {
            string strCommand = "SELECT * FROM NewLookNowLeads WHERE Id = ?Id";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?Id", nId }
            };

            return Client.GetDataRow(strCommand, parameters);
        }

        /// <summary>
        /// Lists leads that are neither rendered nor marked as not received, for patients whose
        /// DeletedUserId is 0; IFNULL makes a NULL flag count as 0. The result columns are padded
        /// with NULL and '' so their names and order match
        /// NewLookNowLeadResults.GetByRangeForListview, giving rows from both queries the same
        /// shape.
        /// </summary>
        public DataSet GetNotFiledForListview()
        {
            string strCommand = @"
                        SELECT 
                            l.Id AS LeadId, 
                            NULL AS ResultId, 
                            p.PatientId, 
                            p.Lastname, 
                            p.Firstname, 
                            p.Dob, 
                            l.CreatedDate, 
                            NULL AS ResultDownloadedDate, 
                            IFNULL(l.NewLookNowLeadId, '') AS NewLookNowLeadId, 
                            NULL AS ClinicalDocumentId, 
                            '' AS StickyNote,
                            '' AS Tag1,
                            '' AS Tag2,
                            '' AS Tag3,
                            '' AS Tag4
                        FROM NewLookNowLeads AS l 
                        INNER JOIN Patients AS p ON(l.PatientId = p.PatientId AND p.DeletedUserId = 0)
                        WHERE IFNULL(l.NewLookNowRendered, 0) = 0 AND IFNULL(l.ResultNotReceived, 0) = 0";

            return Client.GetDataSet(strCommand);
        }

        /// <summary>
        /// Returns the lead's PatientId, or 0 when GetById yields no row.
        /// </summary>
        public int GetPatientIdById(int nId)
        {
            DataRow dtrLeadInfo = GetById(nId);
            if (dtrLeadInfo != null)
            {
                return Convert.ToInt32(dtrLeadInfo["PatientId"]);
            }
            return 0;
        }
    }
}
