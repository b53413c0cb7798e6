/*
 * Records and lists clinical audit entries through Client. The two Insert overloads post one
 * record ID or a list of them, and GetForListView reads entries back for a patient, table and
 * record.
 */
using JaltaLio.DataAccess.Web.Common;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class ClinicalAuditTrail : DataAccessObject, IClinicalAuditTrail
    {
        /// <summary>
        /// strComments is optional; its default is compiled into callers, and whatever value
        /// arrives is forwarded unchanged.
        /// </summary>
        public void Insert(int nPatientId, int nTableId, int nRecordId, int nActionType, string strComments = "")
        {
            var parameters = new Dictionary<string, object>
            {
                    {"nPatientId", nPatientId},
                    {"nTableId", nTableId},
                    {"nRecordId", nRecordId},
                    {"nActionType", nActionType},
                    {"strComments", strComments}
            };
            Client.Execute("ClinicalAuditTrail", "POST", parameters, WebExecuteType.ExecuteScalar);
        }

        /// <summary>
        /// Chosen when the caller holds a List&lt;int&gt;: the list object itself is stored in the
        /// dictionary and posted to Insert2, and a null or empty list is not checked here.
        /// </summary>
        public void Insert(int nPatientId, int nTableId, List<int> lstRecordId, int nActionType, string strComments = "")
        {
            var parameters = new Dictionary<string, object>
            {
                    {"nPatientId", nPatientId},
                    {"nTableId", nTableId},
                    {"lstRecordId", lstRecordId},
                    {"nActionType", nActionType},
                    {"strComments", strComments}
            };
            Client.Execute("ClinicalAuditTrail/Insert2", "POST", parameters, WebExecuteType.ExecuteScalar);
        }

        public DataSet GetForListView(int nPatientId, int nTableId, int nRecordId)
        {
            var parameters = new Dictionary<string, object>
            {
                    {"nPatientId", nPatientId},
                    {"nTableId", nTableId},
                    {"nRecordId", nRecordId}
            };
            var result = Client.GetDataSet("ClinicalAuditTrail/GetForListView", "GET", parameters);
            return result;
        }
    }
}
