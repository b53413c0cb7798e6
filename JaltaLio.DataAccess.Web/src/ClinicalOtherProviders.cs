/*
 * Manages the links between a patient and referring doctor ids, each carrying a relationship text,
 * a release flag and comments. Methods fill a dictionary keyed by their parameter names and pass
 * it with a path and an HTTP verb to Client. Several lookups return plain ints or a List<int>
 * through Execute<T> rather than a DataSet. Two helpers map in opposite directions: from a link
 * record id to a doctor id, and from a patient and doctor id back to a link id.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class ClinicalOtherProviders : DataAccessObject, IClinicalOtherProviders
    {
        /// <summary>
        /// Sends only the patient id and returns the rows as a DataSet.
        /// </summary>
        public DataSet GetByPatientForListView(int nPatientId)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nPatientId", nPatientId);

            return Client.GetDataSet("ClinicalOtherProviders/GetByPatientForListView", "GET", parameters);
        }
        /// <summary>
        /// Sends the same single key as the list view, on the combo box subpath.
        /// </summary>
        public DataSet GetByPatientForComboBox(int nPatientId)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nPatientId", nPatientId);

            return Client.GetDataSet("ClinicalOtherProviders/GetByPatientForComboBox", "GET", parameters);
        }
        /// <summary>
        /// Looks up one row by link id alone.
        /// </summary>
        public DataRow GetById(int nCOtherProviderID)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nCOtherProviderID", nCOtherProviderID);

            return Client.GetDataRow("ClinicalOtherProviders", "GET", parameters );
        }
        /// <summary>
        /// strRelationship defaults to null and is still added. Dictionary accepts a null value, so
        /// Client receives the key with null like any other entry. The result is read as a
        /// List&lt;int&gt;.
        /// </summary>
        public List<int> GetReferringsDoctorIdsByPatientId(int nPatientId, string strRelationship = null)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nPatientId", nPatientId);
            parameters.Add("strRelationship", strRelationship);


            return Client.Execute<List<int>>("ClinicalOtherProviders/GetReferringsDoctorIdsByPatientId", "GET", parameters);
        }
        /// <summary>
        /// Sends the link id and returns the int the service yields for it. This is the reverse
        /// direction of GetIdByReferringDoctorId.
        /// </summary>
        public int GetReferringDoctorIdById(int nCOtherProviderID)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nCOtherProviderID", nCOtherProviderID);

            return Client.Execute<int>("ClinicalOtherProviders/GetReferringDoctorIdById", "GET", parameters);
        }
        /// <summary>
        /// Looks up by patient and doctor id together. bIgnoreDeleted defaults to false and is
        /// always sent.
        /// </summary>
        public int GetIdByReferringDoctorId(int nPatientId, int nReferringDoctorId, bool bIgnoreDeleted = false)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nPatientId", nPatientId);
            parameters.Add("nReferringDoctorId", nReferringDoctorId);
            parameters.Add("bIgnoreDeleted", bIgnoreDeleted);


            return Client.Execute<int>("ClinicalOtherProviders/GetIdByReferringDoctorId", "GET", parameters);
        }
        /// <summary>
        /// Posts the patient and doctor ids with the relationship, release flag and comments, and
        /// returns the POST's int unchanged.
        /// </summary>
        public int Insert(int nPatientId, int nReferringDoctorId, bool bReleaseAllowed, string strRelationship, string strComments)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nPatientId", nPatientId);
            parameters.Add("nReferringDoctorId", nReferringDoctorId);
            parameters.Add("bReleaseAllowed", bReleaseAllowed);
            parameters.Add("strRelationship", strRelationship);
            parameters.Add("strComments", strComments);


            return Client.Execute<int>("ClinicalOtherProviders", "POST", parameters);
        }
        /// <summary>
        /// Patient id, link id and doctor id are three adjacent ints, so a swap compiles unnoticed
        /// and sends values under the wrong keys.
        /// </summary>
        public void Update(int nPatientId, int nCOtherProviderID, int nReferringDoctorId, bool bReleaseAllowed, string strRelationship, string strComments)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nPatientId", nPatientId);
            parameters.Add("nCOtherProviderID", nCOtherProviderID);
            parameters.Add("nReferringDoctorId", nReferringDoctorId);
            parameters.Add("bReleaseAllowed", bReleaseAllowed);
            parameters.Add("strRelationship", strRelationship);
            parameters.Add("strComments", strComments);

            Client.Execute( "ClinicalOtherProviders", "PUT", parameters );
        }
        /// <summary>
        /// DELETE on the bare path with both the patient id and the link id.
        /// </summary>
        public void Delete(int nPatientId, int nCOtherProviderID)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nPatientId", nPatientId);
            parameters.Add("nCOtherProviderID", nCOtherProviderID);

            Client.Execute("ClinicalOtherProviders", "DELETE", parameters);
        }
    }
}
