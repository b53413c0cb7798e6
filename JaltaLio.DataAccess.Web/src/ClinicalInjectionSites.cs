/*
 * Wraps injection site records, each tied to a patient, an injectable entry and a lot, through
 * Client calls that take a new Dictionary<String, Object>, a route and an HTTP verb. Reads return
 * a DataSet, a DataRow or a scalar Int32. POST returns an Int32, while PUT and DELETE return
 * nothing. No state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Data;

using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web {
    public class ClinicalInjectionSites : DataAccessObject, IClinicalInjectionSites {
        public DataSet GetByPatientForListView(Int32 nPatientId, Int32 nCInjectableID) {
            Dictionary<String, Object> oParameters = new Dictionary<String, Object> {
                { "nPatientId", nPatientId },
                { "nCInjectableID", nCInjectableID }
            };
            return Client.GetDataSet("ClinicalInjectionSites/GetByPatientForListView", "GET", oParameters);
        }

        public DataRow GetById(Int32 nCInjectionSiteID) {
            Dictionary<String, Object> oParameters = new Dictionary<String, Object> {
                { "nCInjectionSiteID", nCInjectionSiteID }
            };
            return Client.GetDataRow("ClinicalInjectionSites", "GET", oParameters);
        }

        /// <summary>
        /// Scoped by both patient and injectable, unlike ClinicalInjectables.GetLastIdByPatientId,
        /// which takes the patient alone.
        /// </summary>
        public Int32 GetLastIdByPatientId(Int32 nPatientId, Int32 nCInjectableID) {
            Dictionary<String, Object> oParameters = new Dictionary<String, Object> {
                { "nPatientId", nPatientId },
                { "nCInjectableID", nCInjectableID }
            };
            return Client.Execute<Int32>("ClinicalInjectionSites/GetLastIdByPatientId", "GET", oParameters);
        }

        /// <summary>
        /// dUnits is a Double, so a fractional amount such as 2.5 is sent as the number 2.5. The
        /// lot id uses the same key name, nCInjectableLotID, that ClinicalInjectableLots uses.
        /// </summary>
        public Int32 Insert(Int32 nPatientId, Int32 nCInjectableID, Int32 nCInjectableLotID, String strSite, Double dUnits, String strComments) {
            Dictionary<String, Object> oParameters = new Dictionary<String, Object> {
                { "nPatientId", nPatientId },
                { "nCInjectableID", nCInjectableID },
                { "nCInjectableLotID", nCInjectableLotID },
                { "strSite", strSite },
                { "dUnits", dUnits },
                { "strComments", strComments }
            };
            // Convert.ToInt32 on an Int32 returns the same value, so the result is exactly what
            // Execute<Int32> yields.
            return Convert.ToInt32(Client.Execute<Int32>("ClinicalInjectionSites", "POST", oParameters));
        }

        public void Update(Int32 nCInjectionSiteID, Int32 nPatientId, Int32 nCInjectableID, Int32 nCInjectableLotID, String strSite, Double dUnits, String strComments) {
            Dictionary<String, Object> oParameters = new Dictionary<String, Object> {
                { "nCInjectionSiteID", nCInjectionSiteID },
                { "nPatientId", nPatientId },
                { "nCInjectableID", nCInjectableID },
                { "nCInjectableLotID", nCInjectableLotID },
                { "strSite", strSite },
                { "dUnits", dUnits },
                { "strComments", strComments }
            };
            Client.Execute("ClinicalInjectionSites", "PUT", oParameters);
        }

        /// <summary>
        /// Sends three ids, including the injectable id, where the other Delete methods in these
        /// classes send at most two.
        /// </summary>
        public void Delete(Int32 nPatientId, Int32 nCInjectionSiteID, Int32 nCInjectableID) {
            Dictionary<String, Object> oParameters = new Dictionary<String, Object> {
                { "nPatientId", nPatientId },
                { "nCInjectionSiteID", nCInjectionSiteID },
                { "nCInjectableID", nCInjectableID }
            };
            Client.Execute("ClinicalInjectionSites", "DELETE", oParameters);
        }
    }
}
