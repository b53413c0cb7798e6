/*
 * Forwards pending clinical diagnostic test records to the web service. Reads come back as a
 * DataSet or DataRow. Insert, update and delete all use the same base route, told apart only by
 * the HTTP verb, and are sent with the INSERT_OR_UPDATE_OR_DELETE execute type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// Web access to the ClinicalDiagTestsPending records: each call goes to the "ClinicalDiagTestsPending" routes of the service,
    /// with the parameters named as in the interface.
    /// </summary>
    public class ClinicalDiagTestsPending : DataAccessObject, IClinicalDiagTestsPending
    {
        public DataSet GetByPatientForListView(int nPatientId)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId }
            };
            // The patient list has its own sub-route; the single-record read below uses the base
            // route with only the id.
            return this.Client.GetDataSet("ClinicalDiagTestsPending/GetByPatientForListView", "GET", args);
        }

        public DataRow GetById(int Id)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "Id", Id }
            };
            return this.Client.GetDataRow("ClinicalDiagTestsPending", "GET", args);
        }

        public int Insert(int PatientId, DateTime Date, string Loinc, string Description)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "PatientId", PatientId },
                { "Date", Date },
                { "Loinc", Loinc },
                { "Description", Description }
            };
            // The result is whatever int the service answers for the POST.
            return this.Client.Execute<int>("ClinicalDiagTestsPending", "POST", args, WebExecuteType.INSERT_OR_UPDATE_OR_DELETE);
        }

        public void Update(int Id, DateTime Date, string Loinc, string Description)
        {
            // Update sends no PatientId; only Date, Loinc and Description go with the Id.
            var args = new Dictionary<string, dynamic>
            {
                { "Id", Id },
                { "Date", Date },
                { "Loinc", Loinc },
                { "Description", Description }
            };
            this.Client.Execute("ClinicalDiagTestsPending", "PUT", args, WebExecuteType.INSERT_OR_UPDATE_OR_DELETE);
        }

        public void Delete(int Id)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "Id", Id }
            };
            // Delete sends only the Id, with the DELETE verb.
            this.Client.Execute("ClinicalDiagTestsPending", "DELETE", args, WebExecuteType.INSERT_OR_UPDATE_OR_DELETE);
        }
    }
}
