/*
 * Reads and writes a patient's tissue expander records through the inherited Client. Insert and
 * Update handle one expander with a strSide value and a single serial number. InsertRightAndLeft
 * and UpdateAsRightAndLeft send no side and two serial numbers, one per side, with all other
 * product fields shared. Fill volume entries in ClinicalTEFillVolumeRecords refer to a record here
 * by nCTissueExpanderID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class ClinicalTissueExpanders : DataAccessObject, IClinicalTissueExpanders
    {
        public DataSet GetByPatientForListView(int nPatientId)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId }
            };

            return Client.GetDataSet("ClinicalTissueExpanders/GetByPatientForListView", "GET", parameters);
        }

        public DataRow GetById(int nCTissueExpanderID)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nCTissueExpanderID", nCTissueExpanderID }
            };

            return Client.GetDataRow("ClinicalTissueExpanders", "GET", parameters);
        }

        /// <summary>
        /// The product is sent both as text fields and as nProductId. The int from
        /// Execute&lt;int&gt; is returned unchanged.
        /// </summary>
        public int Insert(int nPatientId, System.DateTime dtEntry, string strSide, string strManufacturer, string strProduct, string strStyle, string strSize, string strCatalogNumber, string strLotNumber, string strSerialNumber, int nProductId)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId }, { "dtEntry", dtEntry }, { "strSide", strSide }, { "strManufacturer", strManufacturer }, { "strProduct", strProduct }, { "strStyle", strStyle }, { "strSize", strSize }, { "strCatalogNumber", strCatalogNumber }, { "strLotNumber", strLotNumber }, { "strSerialNumber", strSerialNumber }, { "nProductId", nProductId }
            };

            return Client.Execute<int>("ClinicalTissueExpanders", "POST", parameters);
        }

        /// <summary>
        /// Returns nothing, so unlike Insert the caller gets no id back for either side. One set of
        /// product, catalog and lot values goes with both serial numbers.
        /// </summary>
        public void InsertRightAndLeft(int nPatientId, System.DateTime dtEntry, string strManufacturer, string strProduct, string strStyle, string strSize, string strCatalogNumber, string strLotNumber, string strSerialNumberRight, string strSerialNumberLeft, int nProductId)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId }, { "dtEntry", dtEntry }, { "strManufacturer", strManufacturer }, { "strProduct", strProduct }, { "strStyle", strStyle }, { "strSize", strSize }, { "strCatalogNumber", strCatalogNumber }, { "strLotNumber", strLotNumber }, { "strSerialNumberRight", strSerialNumberRight }, { "strSerialNumberLeft", strSerialNumberLeft }, { "nProductId", nProductId }
            };

            Client.Execute("ClinicalTissueExpanders/InsertRightAndLeft", "POST", parameters);
        }

        /// <summary>
        /// Uses the POST verb on the UpdateAsRightAndLeft subroute, where Update uses PUT on the
        /// bare route. A single nCTissueExpanderID is sent alongside two serial numbers.
        /// </summary>
        public void UpdateAsRightAndLeft(int nPatientId, System.DateTime dtEntry, string strManufacturer, string strProduct, string strStyle, string strSize, string strCatalogNumber, string strLotNumber, string strSerialNumberRight, string strSerialNumberLeft, int nProductId, int nCTissueExpanderID)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId }, { "dtEntry", dtEntry }, { "strManufacturer", strManufacturer }, { "strProduct", strProduct }, { "strStyle", strStyle }, { "strSize", strSize }, { "strCatalogNumber", strCatalogNumber }, { "strLotNumber", strLotNumber }, { "strSerialNumberRight", strSerialNumberRight }, { "strSerialNumberLeft", strSerialNumberLeft }, { "nProductId", nProductId }, { "nCTissueExpanderID", nCTissueExpanderID }
            };

            Client.Execute("ClinicalTissueExpanders/UpdateAsRightAndLeft", "POST", parameters);
        }

        /// <summary>
        /// nCTissueExpanderID picks the row. strSide and the single serial number make this the
        /// one-sided counterpart of UpdateAsRightAndLeft.
        /// </summary>
        public void Update(int nPatientId, System.DateTime dtEntry, string strSide, string strManufacturer, string strProduct, string strStyle, string strSize, string strCatalogNumber, string strLotNumber, string strSerialNumber, int nProductId, int nCTissueExpanderID)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId }, { "dtEntry", dtEntry }, { "strSide", strSide }, { "strManufacturer", strManufacturer }, { "strProduct", strProduct }, { "strStyle", strStyle }, { "strSize", strSize }, { "strCatalogNumber", strCatalogNumber }, { "strLotNumber", strLotNumber }, { "strSerialNumber", strSerialNumber }, { "nProductId", nProductId }, { "nCTissueExpanderID", nCTissueExpanderID }
            };

            Client.Execute("ClinicalTissueExpanders", "PUT", parameters);
        }

        /// <summary>
        /// Sends only the patient id and expander id. Fill volume entries for the expander have
        /// their own Delete in ClinicalTEFillVolumeRecords, which nothing here calls.
        /// </summary>
        public void Delete(int nPatientId, int nCTissueExpanderID)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId }, { "nCTissueExpanderID", nCTissueExpanderID }
            };

            Client.Execute("ClinicalTissueExpanders", "DELETE", parameters);
        }

        /// <summary>
        /// Reads from the plural GetByPatientForListViews subroute, a different route from
        /// GetByPatientForListView above, with the same single nPatientId key.
        /// </summary>
        public DataSet GetByPatientForListViews(int nPatientId)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId }
            };

            return Client.GetDataSet("ClinicalTissueExpanders/GetByPatientForListViews", "GET", parameters);
        }
    }
}
