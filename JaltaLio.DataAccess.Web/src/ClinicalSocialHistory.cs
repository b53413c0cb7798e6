/*
 * Reads and writes a patient's social history entries through the inherited Client. Reads come in
 * three shapes: per-patient DataSets from two routes, single-entry DataRows from two routes, and a
 * list of description strings. Writes are insert, full update, date-only update and delete. The id
 * key differs between methods: GetById, Update and UpdateEntryDate use nSocialHistoryId, while
 * GetInfoById and Delete use nClinicalSocialHistoryId.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class ClinicalSocialHistory : DataAccessObject, IClinicalSocialHistory
    {
        public DataSet GetByPatientForListView(int nPatientId)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId }
            };

            return Client.GetDataSet("ClinicalSocialHistory/GetByPatientForListView", "GET", parameters);
        }

        public DataSet GetByPatientId(int nPatientId)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId }
            };

            return Client.GetDataSet("ClinicalSocialHistory/GetByPatientId", "GET", parameters);
        }

        public DataRow GetById(int nSocialHistoryId)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nSocialHistoryId", nSocialHistoryId }
            };

            return Client.GetDataRow("ClinicalSocialHistory", "GET", parameters);
        }

        /// <summary>
        /// Same id as GetById but a separate GetInfoById subroute and a different key name, so the
        /// two are not interchangeable.
        /// </summary>
        public DataRow GetInfoById(int nClinicalSocialHistoryId)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nClinicalSocialHistoryId", nClinicalSocialHistoryId }
            };

            return Client.GetDataRow("ClinicalSocialHistory/GetInfoById", "GET", parameters);
        }

        /// <summary>
        /// Sends the patient id and a description to leave out. The strings come back as a
        /// List&lt;string&gt; straight from Execute, with no filtering done here.
        /// </summary>
        public List<string> GetDescriptionsByPatientId(int nPatientId, string strExcludeDescription)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId }, { "strExcludeDescription", strExcludeDescription }
            };

            return Client.Execute<List<string>>("ClinicalSocialHistory/GetDescriptionsByPatientId", "GET", parameters);
        }

        /// <summary>
        /// Description and smoking status go as ids and comments as free text. The int from
        /// Execute&lt;int&gt; is returned as is.
        /// </summary>
        public int Insert(int nPatientId, System.DateTime dt, int nSocialHistoryDescriptionId, int nSmokingStatusId, string strComments)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId }, { "dt", dt }, { "nSocialHistoryDescriptionId", nSocialHistoryDescriptionId }, { "nSmokingStatusId", nSmokingStatusId }, { "strComments", strComments }
            };

            return Client.Execute<int>("ClinicalSocialHistory", "POST", parameters);
        }

        /// <summary>
        /// Sends the patient id along with the entry id, whereas GetById sends only the entry id.
        /// </summary>
        public void Update(int nPatientId, int nSocialHistoryId, System.DateTime dt, int nSocialHistoryDescriptionId, int nSmokingStatusId, string strComments)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId }, { "nSocialHistoryId", nSocialHistoryId }, { "dt", dt }, { "nSocialHistoryDescriptionId", nSocialHistoryDescriptionId }, { "nSmokingStatusId", nSmokingStatusId }, { "strComments", strComments }
            };

            Client.Execute("ClinicalSocialHistory", "PUT", parameters);
        }

        /// <summary>
        /// Changes only the date. The PUT goes to the UpdateEntryDate subroute with just the entry
        /// id and dt, so description, smoking status and comments are not sent.
        /// </summary>
        public void UpdateEntryDate(int nSocialHistoryId, System.DateTime dt)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nSocialHistoryId", nSocialHistoryId }, { "dt", dt }
            };

            Client.Execute("ClinicalSocialHistory/UpdateEntryDate", "PUT", parameters);
        }

        public void Delete(int nPatientId, int nClinicalSocialHistoryId)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId }, { "nClinicalSocialHistoryId", nClinicalSocialHistoryId }
            };

            Client.Execute("ClinicalSocialHistory", "DELETE", parameters);
        }
    }
}
