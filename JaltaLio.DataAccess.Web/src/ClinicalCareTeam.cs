/*
 * Manages care team entries, each pairing a patient ID with a provider ID, through GET, POST, PUT
 * and DELETE on ClinicalCareTeam routes via Client. Nothing is cached or validated, and every
 * argument is forwarded as given.
 */
using JaltaLio.DataAccess.Web.Common;
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class ClinicalCareTeam : DataAccessObject, IClinicalCareTeam
    {
        public DataSet GetByPatientForListView(int nPatientId)
        {
            var parameters = new Dictionary<string, object>
            {
                    {"nPatientId", nPatientId}
            };
            var result = Client.GetDataSet("ClinicalCareTeam/GetByPatientForListView", "GET", parameters);
            return result;
        }

        public DataRow GetById(int Id)
        {
            var parameters = new Dictionary<string, object>
            {
                    {"Id", Id}
            };
            var result = Client.GetDataRow("ClinicalCareTeam", "GET", parameters);
            return result;
        }

        /// <summary>
        /// Creates an entry from the patient and provider IDs and returns the scalar reply as
        /// Int32.
        /// </summary>
        public Int32 Insert(int PatientId, int ProviderId)
        {
            var parameters = new Dictionary<string, object>
            {
                    {"PatientId", PatientId},
                    {"ProviderId", ProviderId}
            };
            var result = Client.Execute<Int32>("ClinicalCareTeam", "POST", parameters, WebExecuteType.ExecuteScalar);
            return result;
        }

        /// <summary>
        /// Only the provider can be changed, because the patient ID is not part of the update
        /// request.
        /// </summary>
        public void Update(int Id, int ProviderId)
        {
            var parameters = new Dictionary<string, object>
            {
                    {"Id", Id},
                    {"ProviderId", ProviderId}
            };
            Client.Execute("ClinicalCareTeam", "PUT", parameters, WebExecuteType.ExecuteScalar);
        }

        /// <summary>
        /// Removes an entry by its record ID alone.
        /// </summary>
        public void Delete(int Id)
        {
            var parameters = new Dictionary<string, object>
            {
                    {"Id", Id}
            };
            Client.Execute("ClinicalCareTeam", "DELETE", parameters, WebExecuteType.ExecuteScalar);
        }
    }
}
