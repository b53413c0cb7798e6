/*
 * Wraps web calls for a patient's family-history entries. Each method builds a parameter
 * dictionary and passes it with a path and verb to Client, then returns whatever the client
 * yields. Two patient-level reads return DataSets from separate sub-paths, and GetById returns one
 * DataRow. Insert, Update and Delete share the ClinicalFamilyHistory path and are told apart by
 * verb. UpdateEntryDate is a narrower PUT on its own sub-path that sends only an id and a date. No
 * state is held between calls.
 */
using JaltaLio.DataAccess.Web.Common;
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class ClinicalFamilyHistory : DataAccessObject, IClinicalFamilyHistory
    {
        public DataSet GetByPatientForListView(int nPatientId)
        {
            var parameters = new Dictionary<string, object>
            {
                {"nPatientId", nPatientId}
            };

            var result = Client.GetDataSet("ClinicalFamilyHistory/GetByPatientForListView", "GET", parameters);
            return result;
        }

        public DataSet GetInfoByPatientId(int nPatientId)
        {
            var parameters = new Dictionary<string, object>
            {
                {"nPatientId", nPatientId}
            };

            var result = Client.GetDataSet("ClinicalFamilyHistory/GetInfoByPatientId", "GET", parameters);
            return result;
        }

        /// <summary>
        /// GetById sends its id under the key nFamilyHistory, while Update and UpdateEntryDate use
        /// nFamilyHistoryId. Keys go out exactly as spelled, so each must keep its current
        /// spelling.
        /// </summary>
        public DataRow GetById(int nFamilyHistory)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nFamilyHistory", nFamilyHistory}
            };

            var result = Client.GetDataRow("ClinicalFamilyHistory", "GET", parameters);
            return result;
        }

        public int Insert(int nPatientId, DateTime dtEntry, int nFamilyHistoryDescriptionId, string strRelationship, string strComments)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId },
                { "dtEntry", dtEntry },
                { "nFamilyHistoryDescriptionId", nFamilyHistoryDescriptionId },
                { "strRelationship", strRelationship },
                { "strComments", strComments }
            };

            // The int from Execute<int> is passed back unchanged. Nothing here catches exceptions,
            // so a failing call reaches the caller as whatever Client throws.
            var result = Client.Execute<int>("ClinicalFamilyHistory", "POST", parameters, WebExecuteType.Data);
            return result;
        }

        /// <summary>
        /// In the positional order of Update, dtEntry comes last, after strComments, whereas Insert
        /// takes it second. The dictionary order does not change which value goes under which key.
        /// </summary>
        public void Update(int nPatientId, int nFamilyHistoryId, int nFamilyHistoryDescriptionId, string strRelationship, string strComments, DateTime dtEntry)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId },
                { "dtEntry", dtEntry },
                { "nFamilyHistoryId", nFamilyHistoryId },
                { "nFamilyHistoryDescriptionId", nFamilyHistoryDescriptionId },
                { "strRelationship", strRelationship },
                { "strComments", strComments }
            };

            Client.Execute("ClinicalFamilyHistory", "PUT", parameters, WebExecuteType.Data);
        }

        public void UpdateEntryDate(int nFamilyHistoryId, DateTime dtDate)
        {
            var parameters = new Dictionary<string, object>
            {
                {"nFamilyHistoryId", nFamilyHistoryId},
                { "dtDate", dtDate }
            };

            Client.Execute("ClinicalFamilyHistory/UpdateEntrydate", "PUT", parameters, WebExecuteType.Data);
        }

        /// <summary>
        /// Delete sends the record id under nClinicalfamilyhistoryid together with nPatientId.
        /// </summary>
        public void Delete(int nPatientId, int nClinicalfamilyhistoryid)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId },
                { "nClinicalfamilyhistoryid", nClinicalfamilyhistoryid}
            };

            Client.Execute("ClinicalFamilyHistory", "DELETE", parameters, WebExecuteType.Data);
        }
    }
}
