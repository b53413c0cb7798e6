using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// Lead lifecycle: Insert creates the local row, then other PUT actions record external ids and
    /// result status.
    /// </summary>
    public class NewLookNowLeads : DataAccessObject, INewLookNowLeads
    {
        public Int32 Insert(Int32 nPatientId)
        {
            var lstParameters = new Dictionary<String, object> {
                {"nPatientId", nPatientId}
            };

            var nResult = Client.Execute<Int32>("NewLookNowLeads", "POST", lstParameters);

            return nResult;
        }

        /// <summary>
        /// Sent to the base PUT route; the other status updates each use their own sub-route.
        /// </summary>
        public void updateNewLookNowLeadNewLookNowFields(Int32 nId, Int32 nPNowCloudLeadsId, String strNewLookNowLeadId,
            String strNewlookNowNodeId, String strNewLookNowCompleteLeadOrderUrl)
        {
            var lstParameters = new Dictionary<String, object> {
                {"nId", nId},
				{"nPNowCloudLeadsId", nPNowCloudLeadsId},
                {"strNewLookNowLeadId", strNewLookNowLeadId},
                {"strNewlookNowNodeId", strNewlookNowNodeId},
                {"strNewLookNowCompleteLeadOrderUrl", strNewLookNowCompleteLeadOrderUrl},
            };

            Client.Execute("NewLookNowLeads", "PUT", lstParameters);
        }

        /// <summary>
        /// The rendered date is stored as given; no time zone is applied here.
        /// </summary>
        public void UpdateAsResultsDownloaded(Int32 nId, DateTime dtNewLookNowRenderedDate)
        {
            var lstParameters = new Dictionary<String, object> {
                {"nId", nId},
                {"dtNewLookNowRenderedDate", dtNewLookNowRenderedDate},
            };

            Client.Execute("NewLookNowLeads/UpdateAsResultsDownloaded", "PUT", lstParameters);
        }

        public void UpdateAsResultNotReceived(Int32 nId)
        {
            var lstParameters = new Dictionary<String, object> {
                {"nId", nId},
            };

            Client.Execute("NewLookNowLeads/UpdateAsResultNotReceived", "PUT", lstParameters);
        }

        /// <summary>
        /// A null parameter dictionary is passed on purpose, since this query takes no arguments.
        /// </summary>
        public System.Data.DataSet GetNotFiledForListview()
        {
            Dictionary<String, object> lstParameters = null;

            var nResult = Client.GetDataSet("NewLookNowLeads/GetNotFiledForListview", "GET", lstParameters);

            return nResult;
        }

        /// <summary>
        /// Looks up the patient that owns a lead from the lead's local id.
        /// </summary>
        public Int32 GetPatientIdById(Int32 nId)
        {
            var lstParameters = new Dictionary<String, object> {
                {"nId", nId}
            };

            var nResult = Client.Execute<Int32>("NewLookNowLeads/GetPatientIdById", "GET", lstParameters);

            return nResult;
        }
    }
}
