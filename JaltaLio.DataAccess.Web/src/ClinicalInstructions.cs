/*
 * Wraps dated free-text clinical instructions for a patient through Client calls, each with a new
 * Dictionary<String, Object>, a route and an HTTP verb. Unlike the neighbouring classes, its keys
 * carry no type prefixes. The key strings as written, including "ClinicalInstruccion", are what go
 * into each request.
 */
using System;
using System.Collections.Generic;
using System.Data;

using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web {
    public class ClinicalInstructions : DataAccessObject, IClinicalInstructions {
        public DataSet GetByPatientForListView(Int32 nPatientId) {
            Dictionary<String, Object> oParameters = new Dictionary<String, Object> {
                { "nPatientId", nPatientId }
            };
            return Client.GetDataSet("ClinicalInstructions/GetByPatientForListView", "GET", oParameters);
        }

        public DataRow GetById(Int32 Id) {
            Dictionary<String, Object> oParameters = new Dictionary<String, Object> {
                { "Id", Id }
            };
            return Client.GetDataRow("ClinicalInstructions", "GET", oParameters);
        }

        /// <summary>
        /// PatientId is sent only on insert; Update and Delete identify the record by Id alone.
        /// </summary>
        public Int32 Insert(Int32 PatientId, DateTime Date, String ClinicalInstruccion) {
            Dictionary<String, Object> oParameters = new Dictionary<String, Object> {
                { "PatientId", PatientId },
                { "Date", Date },
                { "ClinicalInstruccion", ClinicalInstruccion }
            };
            return Client.Execute<Int32>("ClinicalInstructions", "POST", oParameters);
        }

        public void Update(Int32 Id, DateTime Date, String ClinicalInstruccion) {
            Dictionary<String, Object> oParameters = new Dictionary<String, Object> {
                { "Id", Id },
                { "Date", Date },
                { "ClinicalInstruccion", ClinicalInstruccion }
            };
            Client.Execute("ClinicalInstructions", "PUT", oParameters);
        }

        /// <summary>
        /// Only the record id is sent, without the patient id that the other classes' Delete
        /// methods include.
        /// </summary>
        public void Delete(Int32 Id) {
            Dictionary<String, Object> oParameters = new Dictionary<String, Object> {
                { "Id", Id }
            };
            Client.Execute("ClinicalInstructions", "DELETE", oParameters);
        }
    }
}
