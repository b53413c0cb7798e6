/*
 * Wraps web calls for tests scheduled for a patient. Each method sends its arguments to Client as
 * a dictionary, along with a path and verb. Keys here are the plain parameter names such as Id,
 * PatientId and Date. Only Insert and the list-view read carry a patient id; GetById, Update and
 * Delete carry just the record Id.
 */
using JaltaLio.DataAccess.Web.Common;
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class ClinicalFutureScheduledTests : DataAccessObject, IClinicalFutureScheduledTests
    {
        public DataSet GetByPatientForListView(int nPatientId)
        {
            var parameters = new Dictionary<string, object>
            {
                {"nPatientId", nPatientId},
            };

            var result = Client.GetDataSet("ClinicalFutureScheduledTests/GetByPatientForListView", "GET", parameters);
            return result;
        }

        public DataRow GetById(int Id)
        {
            var parameters = new Dictionary<string, object>
            {
                { "Id", Id }
            };

            var result = Client.GetDataRow("ClinicalFutureScheduledTests", "GET", parameters);
            return result;
        }

        public int Insert(int PatientId, DateTime Date, string TestName, string Snomed, string Loinc, string Cpt)
        {
            // Snomed, Loinc and Cpt are each passed on as given. Nothing here checks their format
            // or whether they are empty.
            var parameters = new Dictionary<string, object>
            {
                { "PatientId", PatientId },
                { "Date", Date },
                { "TestName", TestName },
                { "Snomed", Snomed },
                { "Loinc", Loinc },
                { "Cpt", Cpt },
            };

            var result = Client.Execute<int>("ClinicalFutureScheduledTests", "POST", parameters, WebExecuteType.Data);
            return result;
        }

        /// <summary>
        /// Update resends every field with the Id. Since no parameter has a default, unchanged
        /// fields still have to be passed.
        /// </summary>
        public void Update(int Id, DateTime Date, string TestName, string Snomed, string Loinc, string Cpt)
        {
            var parameters = new Dictionary<string, object>
            {
                { "Id", Id},
                { "Date", Date },
                { "TestName", TestName },
                { "Snomed", Snomed },
                { "Loinc", Loinc },
                { "Cpt", Cpt },
            };

            Client.Execute("ClinicalFutureScheduledTests", "PUT", parameters, WebExecuteType.Data);
        }

        public void Delete(int Id)
        {
            var parameters = new Dictionary<string, object>
            {
                { "Id", Id }
            };

            // The result of the DELETE is not read, so this method gives no sign of whether a row
            // was removed.
            Client.Execute("ClinicalFutureScheduledTests", "DELETE", parameters, WebExecuteType.Data);
        }
    }
}
