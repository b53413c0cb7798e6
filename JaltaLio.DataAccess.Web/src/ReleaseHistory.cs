/*
 * Writes and reads ReleaseHistory records through the web client. Insert posts one release with
 * its recipient details, the CCR text and a table of documents. GetByPatientForListView reads back
 * a patient's releases through a list-view sub-route.
 */
using System.Collections.Generic;
using System.Data;
using static JaltaLio.DataAccess.Web.Common.WebDataAccessUtility;
namespace JaltaLio.DataAccess.Web {
    /// <summary>
    /// Neither method here touches CacheClient, unlike the writes in the other data-access types.
    /// </summary>
    public class ReleaseHistory : DataAccessObject, IReleaseHistory  {
        ///<summary>
        ///Insert record to ReleaseHistory DB table.
        ///</summary>
        ///<param name="nPatientId">PatientId</param>
        ///<param name="strReleaseMethod">ReleaseMethod</param>
        ///<param name="strName">Name</param>
        ///<param name="strEmail">Email</param>
        ///<param name="strPhone">Phone</param>
        ///<param name="strFax">Fax</param>
        ///<param name="strOrganization">Organization</param>
        ///<param name="strAddress">Address</param>
        ///<param name="nProviderId">ProviderId</param>
        ///<param name="strCCR">CCR</param>
        ///<param name="dtDocuments">Documents</param>
        ///<param name="bInsertClinicalAuditTrail">InsertClinicalAuditTrail</param>
        public int Insert(int nPatientId, string strReleaseMethod, string strName, string strEmail, string strPhone, string strFax, string strOrganization, string strAddress, int nProviderId, string strCCR, DataTable dtDocuments, bool bInsertClinicalAuditTrail = false) {
            // dtDocuments goes into the dictionary as the DataTable object itself, so how it
            // reaches the server depends on the client's handling of that value.
            // bInsertClinicalAuditTrail defaults to false when callers leave it out.
            var postData = new Dictionary<string, object>() {
                { FIELD_RELEASEHISTORY_NPATIENTID, nPatientId },
                { FIELD_RELEASEHISTORY_STRRELEASEMETHOD, strReleaseMethod },
                { FIELD_RELEASEHISTORY_STRNAME, strName },
                { FIELD_RELEASEHISTORY_STREMAIL, strEmail },
                { FIELD_RELEASEHISTORY_STRPHONE, strPhone },
                { FIELD_RELEASEHISTORY_STRFAX, strFax },
                { FIELD_RELEASEHISTORY_STRORGANIZATION, strOrganization },
                { FIELD_RELEASEHISTORY_STRADDRESS, strAddress },
                { FIELD_RELEASEHISTORY_NPROVIDERID, nProviderId },
                { FIELD_RELEASEHISTORY_STRCCR, strCCR },
                { FIELD_RELEASEHISTORY_DTDOCUMENTS, dtDocuments },
                { FIELD_RELEASEHISTORY_BINSERTCLINICALAUDITTRAIL, bInsertClinicalAuditTrail }
            };

            // POST to the base route. The integer from the endpoint is returned directly and no
            // cache is cleared afterwards.
            return Client.Execute<int>(DB_SP_RELEASEHISTORY, "POST", postData);
        }
        ///<summary>
        ///Get records for list view by PatientId specified in parameters.
        ///</summary>
        ///<param name="nPatientId">PatientId</param>
        public DataSet GetByPatientForListView(int nPatientId) {
            // Only the patient id is sent as a filter, although the variable is named postData.
            var postData = new Dictionary<string, object>() {
                { FIELD_RELEASEHISTORY_NPATIENTID, nPatientId }
            };

            // Sent as GET to the list-view sub-route. The DataSet is returned as received.
            var result = Client.GetDataSet(DB_SP_RELEASEHISTORY + "/GetByPatientForListView", "GET", postData);
            return result;
        }
    }
}
