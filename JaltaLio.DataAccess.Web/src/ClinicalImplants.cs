/*
 * Wraps clinical implant records as calls through Client. Every method copies its arguments into a
 * new Dictionary<String, Object> under fixed key strings and passes it on with a route and an HTTP
 * verb. Reads use GET and return a DataSet or DataRow; creation uses POST, edits use PUT and
 * removal uses DELETE. The bare route "ClinicalImplants" is shared by GetById, Insert, Update and
 * Delete, which differ only by verb. The class keeps no fields, so calls share no state and this
 * code imposes no order between them.
 */
using System;
using System.Collections.Generic;
using System.Data;

using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web {
    /// <summary>
    /// Callers can hold this through IClinicalImplants; because the class declares no state of its
    /// own, nothing carries over from one call to the next.
    /// </summary>
    public class ClinicalImplants : DataAccessObject, IClinicalImplants {
        /// <summary>
        /// Sends only the patient id under the same single key as GetByPatientForListViews below;
        /// only the route suffix tells the two requests apart.
        /// </summary>
        public DataSet GetByPatientForListView(Int32 nPatientId) {
            Dictionary<String, Object> oParameters = new Dictionary<String, Object> {
                { "nPatientId", nPatientId }
            };
            // The key string "nPatientId", not the C# parameter name, is what goes into the
            // dictionary handed to Client, so renaming the parameter leaves the request unchanged
            // but renaming the key does not.
            return Client.GetDataSet("ClinicalImplants/GetByPatientForListView", "GET", oParameters);
        }

        public DataSet GetByPatientForListViews(Int32 nPatientId) {
            Dictionary<String, Object> oParameters = new Dictionary<String, Object> {
                { "nPatientId", nPatientId }
            };
            return Client.GetDataSet("ClinicalImplants/GetByPatientForListViews", "GET", oParameters);
        }

        /// <summary>
        /// Returns a single DataRow rather than a DataSet. The id travels under "nCImplantID" here,
        /// while Update sends its id under "nCImplantId"; Dictionary's default comparer is
        /// case-sensitive, so these are two distinct key strings.
        /// </summary>
        public DataRow GetById(Int32 nCImplantID) {
            Dictionary<String, Object> oParameters = new Dictionary<String, Object> {
                { "nCImplantID", nCImplantID }
            };
            // This same route string is passed with POST, PUT and DELETE further down, so across
            // these four calls only the verb differs.
            return Client.GetDataRow("ClinicalImplants", "GET", oParameters);
        }

        /// <summary>
        /// Creates one record for a single side. bImplanted is boxed as a Boolean and dtEntry as a
        /// DateTime, so the dictionary keeps their types rather than text. nProductId is sent
        /// alongside the free-text manufacturer and product strings, none of which are checked
        /// here.
        /// </summary>
        public Int32 Insert(Int32 nPatientId, DateTime dtEntry, String strSurgeon, String strSide, String strManufacturer, String strProduct, String strCatalogNumber, String strLotNumber, String strSerialNumber, Boolean bImplanted, String strFillVolume, String strComments, String strStyle, Int32 nProductId) {
            // A collection initializer that adds an existing key a second time throws
            // ArgumentException before any request is made, so each key may appear only once.
            Dictionary<String, Object> oParameters = new Dictionary<String, Object> {
                { "nPatientId", nPatientId },
                { "dtEntry", dtEntry },
                { "strSurgeon", strSurgeon },
                { "strSide", strSide },
                { "strManufacturer", strManufacturer },
                { "strProduct", strProduct },
                { "strCatalogNumber", strCatalogNumber },
                { "strLotNumber", strLotNumber },
                { "strSerialNumber", strSerialNumber },
                { "bImplanted", bImplanted },
                { "strFillVolume", strFillVolume },
                { "strComments", strComments },
                { "strStyle", strStyle },
                { "nProductId", nProductId }
            };
            // Returns the Int32 that Execute<Int32> yields for the POST, with no check or default
            // applied here.
            return Client.Execute<Int32>("ClinicalImplants", "POST", oParameters);
        }

        /// <summary>
        /// Records both sides in one request. Side labels and serial numbers come in Right and Left
        /// pairs, while surgeon, product, lot, fill volume, comments and style are sent once and
        /// shared by both. Unlike Insert, it returns nothing.
        /// </summary>
        public void InsertRightAndLeft(Int32 nPatientId, DateTime dtEntry, String strSurgeon, String strSideRight, String strSideLeft, String strManufacturer, String strProduct, String strCatalogNumber, String strLotNumber, String strSerialNumberRight, String strSerialNumberLeft, Boolean bImplanted, String strFillVolume, String strComments, String strStyle, Int32 nProductId) {
            Dictionary<String, Object> oParameters = new Dictionary<String, Object> {
                { "nPatientId", nPatientId },
                { "dtEntry", dtEntry },
                { "strSurgeon", strSurgeon },
                { "strSideRight", strSideRight },
                { "strSideLeft", strSideLeft },
                { "strManufacturer", strManufacturer },
                { "strProduct", strProduct },
                { "strCatalogNumber", strCatalogNumber },
                { "strLotNumber", strLotNumber },
                { "strSerialNumberRight", strSerialNumberRight },
                { "strSerialNumberLeft", strSerialNumberLeft },
                { "bImplanted", bImplanted },
                { "strFillVolume", strFillVolume },
                { "strComments", strComments },
                { "strStyle", strStyle },
                { "nProductId", nProductId }
            };
            // The non-generic Execute is used, so any result of the POST is not passed back to the
            // caller.
            Client.Execute("ClinicalImplants/InsertRightAndLeft", "POST", oParameters);
        }

        /// <summary>
        /// Sends the same payload as InsertRightAndLeft plus nClinicalImplantIdToDelete, as a POST
        /// to its own route rather than as a PUT to the bare route the way Update does.
        /// </summary>
        public void UpdateRightAndLeft(Int32 nPatientId, DateTime dtEntry, String strSurgeon, String strSideRight, String strSideLeft, String strManufacturer, String strProduct, String strCatalogNumber, String strLotNumber, String strSerialNumberRight, String strSerialNumberLeft, Boolean bImplanted, String strFillVolume, String strComments, String strStyle, Int32 nProductId, Int32 nClinicalImplantIdToDelete) {
            Dictionary<String, Object> oParameters = new Dictionary<String, Object> {
                { "nPatientId", nPatientId },
                { "dtEntry", dtEntry },
                { "strSurgeon", strSurgeon },
                { "strSideRight", strSideRight },
                { "strSideLeft", strSideLeft },
                { "strManufacturer", strManufacturer },
                { "strProduct", strProduct },
                { "strCatalogNumber", strCatalogNumber },
                { "strLotNumber", strLotNumber },
                { "strSerialNumberRight", strSerialNumberRight },
                { "strSerialNumberLeft", strSerialNumberLeft },
                { "bImplanted", bImplanted },
                { "strFillVolume", strFillVolume },
                { "strComments", strComments },
                { "strStyle", strStyle },
                { "nProductId", nProductId },
                { "nClinicalImplantIdToDelete", nClinicalImplantIdToDelete }
            };
            Client.Execute("ClinicalImplants/UpdateRightAndLeft", "POST", oParameters);
        }

        /// <summary>
        /// The patient id is sent together with the row id, as every Delete method in these classes
        /// does except the one in ClinicalInstructions.
        /// </summary>
        public void Delete(Int32 nPatientId, Int32 nCImplantID) {
            Dictionary<String, Object> oParameters = new Dictionary<String, Object> {
                { "nPatientId", nPatientId },
                { "nCImplantID", nCImplantID }
            };
            Client.Execute("ClinicalImplants", "DELETE", oParameters);
        }

        /// <summary>
        /// Mirrors Insert with the row id added. The id goes last in the dictionary under
        /// "nCImplantId", and the call returns nothing.
        /// </summary>
        public void Update(Int32 nPatientId, Int32 nCImplantId, DateTime dtEntry, String strSurgeon, String strSide, String strManufacturer, String strProduct, String strCatalogNumber, String strLotNumber, String strSerialNumber, Boolean bImplanted, String strFillVolume, String strComments, String strStyle, Int32 nProductId) {
            Dictionary<String, Object> oParameters = new Dictionary<String, Object> {
                { "nPatientId", nPatientId },
                { "dtEntry", dtEntry },
                { "strSurgeon", strSurgeon },
                { "strSide", strSide },
                { "strManufacturer", strManufacturer },
                { "strProduct", strProduct },
                { "strCatalogNumber", strCatalogNumber },
                { "strLotNumber", strLotNumber },
                { "strSerialNumber", strSerialNumber },
                { "bImplanted", bImplanted },
                { "strFillVolume", strFillVolume },
                { "strComments", strComments },
                { "strStyle", strStyle },
                { "nProductId", nProductId },
                { "nCImplantId", nCImplantId }
            };
            Client.Execute("ClinicalImplants", "PUT", oParameters);
        }
    }
}
