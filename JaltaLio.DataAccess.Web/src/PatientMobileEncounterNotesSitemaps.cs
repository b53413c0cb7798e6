/*
 * Stores numbered sites placed on a mobile encounter note through the inherited Client. Each site
 * has a point (dX, dY), a circle point (dCircleX, dCircleY), a text and a photo part. Sites can be
 * added one at a time with Insert or in bulk with AddAll, changed with Update, and removed singly
 * by id or together by note id. Lookups return a note's sites as a DataSet or one site as a
 * DataRow. No call here clears a cache.
 */
using System.Data;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class PatientMobileEncounterNotesSitemaps : DataAccessObject, DataAccess.IPatientMobileEncounterNotesSitemaps
    {
        public DataSet GetByPatientMobileEncounterNoteId(int nPatientMobileEncounterNoteId)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nPatientMobileEncounterNoteId", nPatientMobileEncounterNoteId);

            return Client.GetDataSet("PatientMobileEncounterNotesSitemaps/GetByPatientMobileEncounterNoteId", "GET", parameters);
        }

        public DataRow GetById(int nId)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nId", nId);

            return Client.GetDataRow("PatientMobileEncounterNotesSitemaps/GetById", "GET", parameters);
        }

        /// <summary>
        /// Returns the new site id from the POST. nPatientMobileEncounterNoteId is the key that
        /// GetByPatientMobileEncounterNoteId and DeleteAll also use.
        /// </summary>
        public int Insert(int nPatientMobileEncounterNoteId, int nSiteNumber, double dX, double dY, string strText, double dCircleX, double dCircleY, int nPhotoPart)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nPatientMobileEncounterNoteId", nPatientMobileEncounterNoteId);
            parameters.Add("nSiteNumber", nSiteNumber);
            parameters.Add("dX", dX);
            parameters.Add("dY", dY);
            parameters.Add("strText", strText);
            parameters.Add("dCircleX", dCircleX);
            parameters.Add("dCircleY", dCircleY);
            parameters.Add("nPhotoPart", nPhotoPart);

            return Client.Execute<int>("PatientMobileEncounterNotesSitemaps", "POST", parameters);
        }

        /// <summary>
        /// Sends a whole DataTable as one value under the key "dataTable", with POST to the AddAll
        /// route. Many sites go in a single call, and no ids come back.
        /// </summary>
        public void AddAll(DataTable dataTable)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("dataTable", dataTable);

            Client.Execute("PatientMobileEncounterNotesSitemaps/AddAll", "POST", parameters);
        }

        /// <summary>
        /// Sends every field plus nId, including the note id, so callers pass all values and not
        /// only the changed ones.
        /// </summary>
        public void Update(int nId, int nPatientMobileEncounterNoteId, int nSiteNumber, double dX, double dY, string strText, double dCircleX, double dCircleY, int nPhotoPart)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nId", nId);
            parameters.Add("nPatientMobileEncounterNoteId", nPatientMobileEncounterNoteId);
            parameters.Add("nSiteNumber", nSiteNumber);
            parameters.Add("dX", dX);
            parameters.Add("dY", dY);
            parameters.Add("strText", strText);
            parameters.Add("dCircleX", dCircleX);
            parameters.Add("dCircleY", dCircleY);
            parameters.Add("nPhotoPart", nPhotoPart);

            Client.Execute("PatientMobileEncounterNotesSitemaps", "PUT", parameters);
        }

        /// <summary>
        /// Deletes of PatientMobileEncounterNotesSitemaps by nId
        /// </summary>
        public void Delete(int nId)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nId", nId);

            Client.Execute("PatientMobileEncounterNotesSitemaps", "DELETE", parameters);
        }

        /// <summary>
        /// Keyed by the note id rather than a site id, in one DELETE to the DeleteAll route.
        /// </summary>
        public void DeleteAll(int nPatientMobileEncounterNoteId)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nPatientMobileEncounterNoteId", nPatientMobileEncounterNoteId);

            Client.Execute("PatientMobileEncounterNotesSitemaps/DeleteAll", "DELETE", parameters);
        }
    }
}
