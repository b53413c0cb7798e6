/*
 * Reads and writes a patient's surgery records through the inherited Client. Per-patient reads
 * come from four subroutes, each returning a DataSet for one patient id, and single-surgery reads
 * return a DataRow keyed by nCSurgeryID. Insert and Update send the facility, provider,
 * anesthesiologist, nurse and coordinator as text. UpdateIds sends numeric ids for those same five
 * roles on its own route, so setting both takes two calls. ClinicalSurgeryDiagnosis and
 * ClinicalSurgeryProcedures key on the same nCSurgeryID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{    
    public class ClinicalSurgeries : DataAccessObject, IClinicalSurgeries
    {                
        public DataSet GetByPatientForListView(int nPatientId)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId }
            };

            return Client.GetDataSet("ClinicalSurgeries/GetByPatientForListView", "GET", parameters);
        }

        /// <summary>
        /// This and GetForComboBox both send only nPatientId with GET and differ only in route.
        /// What each returns is decided on the receiving side.
        /// </summary>
        public DataSet GetByPatientForComboBox(int nPatientId)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId }
            };

            return Client.GetDataSet("ClinicalSurgeries/GetByPatientForComboBox", "GET", parameters);
        }

        public DataSet GetForComboBox(int nPatientId)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId }
            };

            return Client.GetDataSet("ClinicalSurgeries/GetForComboBox", "GET", parameters);
        }

        public DataSet GetByPatientId(int nPatientId)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId }
            };

            return Client.GetDataSet("ClinicalSurgeries/GetByPatientId", "GET", parameters);
        }

        /// <summary>
        /// Reads one DataRow by surgery id from the GetProvider subroute, separate from the row
        /// GetById reads from the bare route.
        /// </summary>
        public DataRow GetProvider(int nCSurgeryID)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nCSurgeryID", nCSurgeryID }
            };

            return Client.GetDataRow("ClinicalSurgeries/GetProvider", "GET", parameters);
        }

        public DataRow GetById(int nCSurgeryID)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nCSurgeryID", nCSurgeryID }
            };
            return Client.GetDataRow("ClinicalSurgeries", "GET", parameters);
        }

        /// <summary>
        /// Sends thirteen fields, with the referring provider both as text and as nCRefProviderId.
        /// The int from Execute&lt;int&gt; is returned as is.
        /// </summary>
        public int Insert(int nPatientId, System.DateTime dtSurgery, string strFacility, string strProvider, string strAnesthesiologist, string strNurse, string strCoordinator, string strRefProvider, string strReason, string strComments, int nCRefProviderId, string strAnesthesiaType, int nSurgeryDuration)
        {
            var parameters = new Dictionary<string, object>
                  {
                    { "nPatientId", nPatientId }, { "dtSurgery", dtSurgery }, { "strFacility", strFacility }, { "strProvider", strProvider }, { "strAnesthesiologist", strAnesthesiologist }, { "strNurse", strNurse }, { "strCoordinator", strCoordinator }, { "strRefProvider", strRefProvider }, { "strReason", strReason }, { "strComments", strComments }, { "nCRefProviderId", nCRefProviderId }, { "strAnesthesiaType", strAnesthesiaType }, { "nSurgeryDuration", nSurgeryDuration }
            };

            return Client.Execute<int>("ClinicalSurgeries", "POST", parameters);
        }
        
        /// <summary>
        /// Sends the same fields as Insert plus nCSurgeryID to pick the row. All text fields go out
        /// on every call.
        /// </summary>
        public void Update(int nPatientId, int nCSurgeryID, System.DateTime dtSurgery, string strFacility, string strProvider, string strAnesthesiologist, string strNurse, string strCoordinator, string strRefProvider, string strReason, string strComments, int nCRefProviderId, string strAnesthesiaType, int nSurgeryDuration)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId }, { "nCSurgeryID", nCSurgeryID }, { "dtSurgery", dtSurgery }, { "strFacility", strFacility }, { "strProvider", strProvider }, { "strAnesthesiologist", strAnesthesiologist }, { "strNurse", strNurse }, { "strCoordinator", strCoordinator }, { "strRefProvider", strRefProvider }, { "strReason", strReason }, { "strComments", strComments }, { "nCRefProviderId", nCRefProviderId }, { "strAnesthesiaType", strAnesthesiaType }, { "nSurgeryDuration", nSurgeryDuration }
            };

            Client.Execute("ClinicalSurgeries", "PUT", parameters);
        }

        /// <summary>
        /// Sends numeric ids for the five roles in a PUT to the UpdateIds subroute. Only
        /// nCSurgeryID identifies the surgery, and no patient id is sent.
        /// </summary>
        public void UpdateIds(int nCSurgeryID, int nFacilityId, int nProviderId, int nAnesthesiologistId, int nNurseId, int nCoordinatorId)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nCSurgeryID", nCSurgeryID }, { "nFacilityId", nFacilityId }, { "nProviderId", nProviderId }, { "nAnesthesiologistId", nAnesthesiologistId }, { "nNurseId", nNurseId }, { "nCoordinatorId", nCoordinatorId }
            };

            Client.Execute("ClinicalSurgeries/UpdateIds", "PUT", parameters);
        }

        /// <summary>
        /// Sends the patient id with the surgery id. ClinicalSurgeryDiagnosis and
        /// ClinicalSurgeryProcedures have their own Delete by nCSurgeryID, which nothing here
        /// calls.
        /// </summary>
        public void Delete(int nPatientId, int nCSurgeryID)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId }, { "nCSurgeryID", nCSurgeryID }
            };

            Client.Execute("ClinicalSurgeries", "DELETE", parameters);
        }
    }
}
