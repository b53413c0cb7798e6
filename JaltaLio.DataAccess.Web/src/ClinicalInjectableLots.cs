/*
 * Wraps lot records that belong to an injectable entry. Each lot is identified by
 * nCInjectableLotID and tied to a patient and an nCInjectableID. Every method packs its arguments
 * into a new Dictionary<String, Object> and passes it to Client with a route and an HTTP verb. GET
 * returns a DataSet or DataRow, POST returns an Int32, and PUT and DELETE return nothing. No
 * fields are kept, so calls are independent.
 */
using System;
using System.Collections.Generic;
using System.Data;

using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web {
    public class ClinicalInjectableLots : DataAccessObject, IClinicalInjectableLots {
        /// <summary>
        /// Both reads take the patient id and the injectable id, so lots are fetched per injectable
        /// rather than for the whole patient. The list-view and combo-box forms differ only by
        /// route suffix.
        /// </summary>
        public DataSet GetByPatientForListView(Int32 nPatientId, Int32 nCInjectableID) {
            Dictionary<String, Object> oParameters = new Dictionary<String, Object> {
                { "nPatientId", nPatientId },
                { "nCInjectableID", nCInjectableID }
            };
            return Client.GetDataSet("ClinicalInjectableLots/GetByPatientForListView", "GET", oParameters);
        }

        public DataSet GetByPatientForComboBox(Int32 nPatientId, Int32 nCInjectableID) {
            Dictionary<String, Object> oParameters = new Dictionary<String, Object> {
                { "nPatientId", nPatientId },
                { "nCInjectableID", nCInjectableID }
            };
            return Client.GetDataSet("ClinicalInjectableLots/GetByPatientForComboBox", "GET", oParameters);
        }

        public DataRow GetById(Int32 nCInjectableLotID) {
            Dictionary<String, Object> oParameters = new Dictionary<String, Object> {
                { "nCInjectableLotID", nCInjectableLotID }
            };
            return Client.GetDataRow("ClinicalInjectableLots", "GET", oParameters);
        }

        /// <summary>
        /// dtExpiration stays a DateTime inside the dictionary, and strLotNumber and strDilution
        /// are free text passed through unchanged.
        /// </summary>
        public Int32 Insert(Int32 nPatientId, Int32 nCInjectableID, String strLotNumber, DateTime dtExpiration, String strDilution) {
            Dictionary<String, Object> oParameters = new Dictionary<String, Object> {
                { "nPatientId", nPatientId },
                { "nCInjectableID", nCInjectableID },
                { "strLotNumber", strLotNumber },
                { "dtExpiration", dtExpiration },
                { "strDilution", strDilution }
            };
            return Client.Execute<Int32>("ClinicalInjectableLots", "POST", oParameters);
        }

        /// <summary>
        /// The lot id is the first key, followed by the same five values Insert sends.
        /// </summary>
        public void Update(Int32 nCInjectableLotID, Int32 nPatientId, Int32 nCInjectableID, String strLotNumber, DateTime dtExpiration, String strDilution) {
            Dictionary<String, Object> oParameters = new Dictionary<String, Object> {
                { "nCInjectableLotID", nCInjectableLotID },
                { "nPatientId", nPatientId },
                { "nCInjectableID", nCInjectableID },
                { "strLotNumber", strLotNumber },
                { "dtExpiration", dtExpiration },
                { "strDilution", strDilution }
            };
            Client.Execute("ClinicalInjectableLots", "PUT", oParameters);
        }

        /// <summary>
        /// Only the patient and lot ids are sent; the injectable id is not part of this request.
        /// </summary>
        public void Delete(Int32 nPatientId, Int32 nCInjectableLotID) {
            Dictionary<String, Object> oParameters = new Dictionary<String, Object> {
                { "nPatientId", nPatientId },
                { "nCInjectableLotID", nCInjectableLotID }
            };
            Client.Execute("ClinicalInjectableLots", "DELETE", oParameters);
        }
    }
}
