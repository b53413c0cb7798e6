/*
 * Wraps injectable treatment entries for a patient, keyed by nCInjectableID, through Client calls
 * that each carry a new Dictionary<String, Object>, a route and an HTTP verb. Besides list,
 * combo-box and single-row reads, it fetches single Int32 values with Execute<Int32> over GET, and
 * it changes single values through dedicated PUT routes. Lots and injection sites use the same
 * nCInjectableID, and one read here fetches both together. No state is held between calls.
 */
using System;
using System.Collections.Generic;
using System.Data;

using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web {
    public class ClinicalInjectables : DataAccessObject, IClinicalInjectables {
        public DataSet GetByPatientForListView(Int32 nPatientId) {
            Dictionary<String, Object> oParameters = new Dictionary<String, Object> {
                { "nPatientId", nPatientId }
            };
            return Client.GetDataSet("ClinicalInjectables/GetByPatientForListView", "GET", oParameters);
        }

        public DataSet GetByPatientForComboBox(Int32 nPatientId) {
            Dictionary<String, Object> oParameters = new Dictionary<String, Object> {
                { "nPatientId", nPatientId }
            };
            return Client.GetDataSet("ClinicalInjectables/GetByPatientForComboBox", "GET", oParameters);
        }

        /// <summary>
        /// Returns a DataSet from its own route, unlike GetById below, which returns one DataRow
        /// from the bare route.
        /// </summary>
        public DataSet GetInfoById(Int32 nCInjectableID) {
            Dictionary<String, Object> oParameters = new Dictionary<String, Object> {
                { "nCInjectableID", nCInjectableID }
            };
            return Client.GetDataSet("ClinicalInjectables/GetInfoById", "GET", oParameters);
        }

        public DataRow GetById(Int32 nCInjectableID) {
            Dictionary<String, Object> oParameters = new Dictionary<String, Object> {
                { "nCInjectableID", nCInjectableID }
            };
            return Client.GetDataRow("ClinicalInjectables", "GET", oParameters);
        }

        /// <summary>
        /// Execute&lt;Int32&gt; over GET yields a single Int32 instead of a table, and that value
        /// is returned here without any check.
        /// </summary>
        public Int32 GetLastIdByPatientId(Int32 nPatientId) {
            Dictionary<String, Object> oParameters = new Dictionary<String, Object> {
                { "nPatientId", nPatientId }
            };
            return Client.Execute<Int32>("ClinicalInjectables/GetLastIdByPatientId", "GET", oParameters);
        }

        /// <summary>
        /// Same scalar pattern as GetLastIdByPatientId, but keyed by the entry id rather than the
        /// patient id.
        /// </summary>
        public Int32 GetStorageIdById(Int32 nCInjectableID) {
            Dictionary<String, Object> oParameters = new Dictionary<String, Object> {
                { "nCInjectableID", nCInjectableID }
            };
            return Client.Execute<Int32>("ClinicalInjectables/GetStorageIdById", "GET", oParameters);
        }

        /// <summary>
        /// Takes the same patient and injectable id pair that ClinicalInjectableLots and
        /// ClinicalInjectionSites use for their list views, and fetches both kinds of data from one
        /// route as a single DataSet.
        /// </summary>
        public DataSet GetLotsAndInjectionSitesByPatientForListViews(Int32 nPatientId, Int32 nCInjectableID) {
            Dictionary<String, Object> oParameters = new Dictionary<String, Object> {
                { "nPatientId", nPatientId },
                { "nCInjectableID", nCInjectableID }
            };
            return Client.GetDataSet("ClinicalInjectables/GetLotsAndInjectionSitesByPatientForListViews", "GET", oParameters);
        }

        /// <summary>
        /// nImageId is sent only here. Update has no image parameter, so this class sends the image
        /// id only when an entry is created.
        /// </summary>
        public Int32 Insert(Int32 nPatientId, DateTime dtEntry, String strInjectable, Int32 nImageId) {
            Dictionary<String, Object> oParameters = new Dictionary<String, Object> {
                { "nPatientId", nPatientId },
                { "dtEntry", dtEntry },
                { "strInjectable", strInjectable },
                { "nImageId", nImageId }
            };
            return Client.Execute<Int32>("ClinicalInjectables", "POST", oParameters);
        }

        /// <summary>
        /// Sends the entry id, date and injectable text; the image id from Insert is not part of
        /// this payload.
        /// </summary>
        public void Update(Int32 nPatientId, Int32 nCInjectableID, DateTime dtEntry, String strInjectable) {
            Dictionary<String, Object> oParameters = new Dictionary<String, Object> {
                { "nPatientId", nPatientId },
                { "nCInjectableID", nCInjectableID },
                { "dtEntry", dtEntry },
                { "strInjectable", strInjectable }
            };
            Client.Execute("ClinicalInjectables", "PUT", oParameters);
        }

        /// <summary>
        /// Targets a named route with PUT and sends only the entry id and the new value, so no
        /// other fields are part of the request.
        /// </summary>
        public void UpdateLastToolUsed(Int32 nCInjectableID, Int32 nLastToolUsed) {
            Dictionary<String, Object> oParameters = new Dictionary<String, Object> {
                { "nCInjectableID", nCInjectableID },
                { "nLastToolUsed", nLastToolUsed }
            };
            Client.Execute("ClinicalInjectables/UpdateLastToolUsed", "PUT", oParameters);
        }

        /// <summary>
        /// Sends nothing but the entry id, so the route name alone defines the change.
        /// </summary>
        public void UpdateNotResize(Int32 nCInjectableID) {
            Dictionary<String, Object> oParameters = new Dictionary<String, Object> {
                { "nCInjectableID", nCInjectableID }
            };
            Client.Execute("ClinicalInjectables/UpdateNotResize", "PUT", oParameters);
        }

        /// <summary>
        /// Sends the patient id with the entry id; the lots and sites tied to the entry are not
        /// named in this request.
        /// </summary>
        public void Delete(Int32 nPatientId, Int32 nCInjectableID) {
            Dictionary<String, Object> oParameters = new Dictionary<String, Object> {
                { "nPatientId", nPatientId },
                { "nCInjectableID", nCInjectableID }
            };
            Client.Execute("ClinicalInjectables", "DELETE", oParameters);
        }
    }
}
